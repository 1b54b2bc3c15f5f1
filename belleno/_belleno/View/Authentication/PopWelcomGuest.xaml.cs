/*
 * Shows a guest company a carousel of welcome steps, then records that the welcome has been seen.
 * The constructor fills a WelcomeView with a list of Steps: four items when bankSlipLoosePlan is
 * true, six otherwise. It then binds the page to that WelcomeView. Back and Next taps move the
 * CarouselView, and each position change is copied into WelcomeView.CurrentStep. Two taps open
 * WhatsApp conversations through the platform launcher, and the finish tap writes ShowWelcome =
 * "0" to the Company table before closing the popup.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Administration;
using _belleno.Model.Administration.Resume;
using _belleno.Repository;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Authentication
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopWelcomGuest : ViewBasePopUp
    {
        /// <summary>
        /// The page's BindingContext. It is created when the field is initialized, so it already
        /// exists when the constructor sets BankSlipLoosePlan and Steps on it.
        /// </summary>
        private WelcomeView _welcome = new WelcomeView();

        /// <summary>
        /// bankSlipLoosePlan defaults to false, which gives six steps. Passing true leaves out the
        /// Step2 and Step3 items, so the carousel positions run 0..3 while the items' Step values
        /// stay 0, 1, 4 and 5.
        /// </summary>
        public PopWelcomGuest(bool bankSlipLoosePlan = false)
        {
            InitializeComponent();
            
            _welcome.BankSlipLoosePlan = bankSlipLoosePlan;

            if (bankSlipLoosePlan)
            {
                // Each item sets exactly one ShowStepN flag to true, so the item template can show
                // only the matching section. In this list ShowStep2 and ShowStep3 are not
                // assigned, and only the first item carries BankSlipLoosePlan.
                _welcome.Steps = new List<Steps>
                {
                     new Steps
                     {
                        // Reads Session.Company.Name, so the session company must be loaded before
                        // this popup is built. The last item also reads DateExpireIn, formatted by
                        // FormatDatePtBR, and sets ShowDateExpiration from Guest.
                        Title =                    "Bem vindo, " + Session.Company.Name.ToUpper(),
                        Step =                     (int)ETypeSteps.Step0,
                        ShowStep0 =                true,
                        ShowStep1 =                false,
                        ShowStep4 =                false,
                        ShowStep5 =                false,
                        BankSlipLoosePlan =        bankSlipLoosePlan
                     },
                     new Steps
                     {
                        Title =                    "Sua empresa",
                        Step =                     (int)ETypeSteps.Step1,
                        ShowStep0 =                false,
                        ShowStep1 =                true,
                        ShowStep4 =                false,
                        ShowStep5 =                false
                     },
                     new Steps
                     {
                        Title =                    "Boletos",
                        Step =                     (int)ETypeSteps.Step4,
                        ShowStep0 =                false,
                        ShowStep1 =                false,
                        ShowStep4 =                true,
                        ShowStep5 =                false
                     },
                     new Steps
                     {
                        Title =                    "Contato",
                        Step =                     (int)ETypeSteps.Step5,
                        ShowStep0 =                false,
                        ShowStep1 =                false,
                        ShowStep4 =                false,
                        ShowStep5 =                true,
                        DateExpirationDetail =     Session.Company.DateExpireIn.FormatDatePtBR(),
                        ShowDateExpiration =       Session.Company.Guest,
                     }
                };
            }
            else
            {
                // This is the full sequence, with one item per ETypeSteps value from Step0 to
                // Step5, in that order.
                _welcome.Steps = new List<Steps>
                {
                     new Steps
                     {
                        Title =                    "Bem vindo, " + Session.Company.Name.ToUpper(),
                        Step =                     (int)ETypeSteps.Step0,
                        ShowStep0 =                true,
                        ShowStep1 =                false,
                        ShowStep2 =                false,
                        ShowStep3 =                false,
                        ShowStep4 =                false,
                        ShowStep5 =                false,
                     },
                     new Steps
                     {
                        Title =                    "Sua empresa",
                        Step =                     (int)ETypeSteps.Step1,
                        ShowStep0 =                false,
                        ShowStep1 =                true,
                        ShowStep2 =                false,
                        ShowStep3 =                false,
                        ShowStep4 =                false,
                        ShowStep5 =                false
                     },
                     new Steps
                     {
                        Title =                    "Vendas e muitos mais",
                        Step =                     (int)ETypeSteps.Step2,
                        ShowStep0 =                false,
                        ShowStep1 =                false,
                        ShowStep2 =                true,
                        ShowStep3 =                false,
                        ShowStep4 =                false,
                        ShowStep5 =                false
                     },
                     new Steps
                     {
                        Title =                    "NF-e",
                        Step =                     (int)ETypeSteps.Step3,
                        ShowStep0 =                false,
                        ShowStep1 =                false,
                        ShowStep2 =                false,
                        ShowStep3 =                true,
                        ShowStep4 =                false,
                        ShowStep5 =                false
                     },
                     new Steps
                     {
                        Title =                    "Boletos",
                        Step =                     (int)ETypeSteps.Step4,
                        ShowStep0 =                false,
                        ShowStep1 =                false,
                        ShowStep2 =                false,
                        ShowStep3 =                false,
                        ShowStep4 =                true,
                        ShowStep5 =                false
                     },
                     new Steps
                     {
                        Title =                    "Contato",
                        Step =                     (int)ETypeSteps.Step5,
                        ShowStep0 =                false,
                        ShowStep1 =                false,
                        ShowStep2 =                false,
                        ShowStep3 =                false,
                        ShowStep4 =                false,
                        ShowStep5 =                true,
                        DateExpirationDetail =     Session.Company.DateExpireIn.FormatDatePtBR(),
                        ShowDateExpiration =       Session.Company.Guest,
                     }
                };
            }

            // The context is assigned after Steps is filled, so the first binding pass already
            // sees the complete list.
            BindingContext = _welcome;

            // The carousel always opens on the first item, whichever list was built.
            CarouselView.Position = 0;
        }

        #region Eventos
        /// <summary>
        /// The tap animation plays first, then the whatsapp: URI is launched. If launching throws,
        /// for example because no app handles that scheme, the exception is caught and an error
        /// alert is shown instead.
        /// </summary>
        private async void TapGestureRecognizerSendMessage_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            try
            {
                await Launcher.OpenAsync("whatsapp://send?phone=+5500000000001");
            }
            catch (Exception ex)
            {
                await _messages.Show("Não foi possível enviar mensagem. Tente novamente", true, ETypeAlert.Error, 1, false, false);
            }
        }

        /// <summary>
        /// This follows the same pattern as the previous handler, with a different number in the
        /// URI and the same error alert on failure.
        /// </summary>
        private async void TapGestureRecognizerSendMessageSupport_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            try
            {
                await Launcher.OpenAsync("whatsapp://send?phone=+5500000000002");
            }
            catch (Exception ex)
            {
                await _messages.Show("Não foi possível enviar mensagem. Tente novamente", true, ETypeAlert.Error, 1, false, false);
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back button. The popup is therefore closed only by
        /// the finish tap.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Steps the carousel back one position. Any exception from the animation or the position
        /// change is caught and ignored.
        /// </summary>
        private async void TapGestureRecognizerBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                await _animation.AnimateAsync(sender);

                // At position 0 this asks the carousel for position -1.
                CarouselView.Position--;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Steps the carousel forward one position. The last valid index is Steps.Count - 1, which
        /// is 3 or 5 depending on the list built in the constructor.
        /// </summary>
        private async void TapGestureRecognizerNext_Tapped(object sender, EventArgs e)
        {
            try
            {
                await _animation.AnimateAsync(sender);

                CarouselView.Position++;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Finishing first persists the flag and then removes the popup.
        /// </summary>
        private async void TapGestureRecognizerFinish_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // A new Repository<Company> is created on each finish tap.
            var companyUpdate = new Repository<Company>();

            // Calls UpdateGeneric with table "Company", column "ShowWelcome" and value "0". The
            // call is not awaited, so the popup is popped as soon as it returns.
            companyUpdate.UpdateGeneric("Company", "ShowWelcome", "0");

            // PopAsync(true) animates the removal of the topmost popup on the Rg.Plugins.Popup
            // stack.
            await PopupNavigation.Instance.PopAsync(true);
        }
        #endregion

        /// <summary>
        /// Keeps CurrentStep in sync with the carousel, whether the position changed through
        /// Back/Next or through a swipe.
        /// </summary>
        private void CarouselView_PositionChanged(object sender, Xamarin.Forms.PositionChangedEventArgs e)
        {
            // CurrentStep holds the carousel index, not the item's Step value. For example, moving
            // from 2 to 3 in the four-item list sets CurrentStep to 3 on the "Contato" item, whose
            // Step is 5.
            _welcome.CurrentStep = e.CurrentPosition;
        }
    }
}
