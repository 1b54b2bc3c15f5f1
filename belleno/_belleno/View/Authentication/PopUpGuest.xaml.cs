/*
 * A popup for entering the app as a guest: the form is bound to a Guest object, signature plans
 * load in the background, and a nested popup lets the user pick one. Login validates the guest,
 * creates the local tables, calls the login API, and on success opens the synchronize screen and
 * closes every popup. The other taps open social pages or the messaging app through Launcher.
 * _guest is shared by the form, the plan callback and the login handler, and _plans is filled by
 * LoadPlan and handed to the plan picker.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.FluentValidation;
using _belleno.Model.Administration.Resume;
using _belleno.Model.Commercial.Resume;
using _belleno.Model.Global.Resume;
using _belleno.Repository;
using _belleno.Service;
using _belleno.View.Administration;
using _belleno.View.Global;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Authentication
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpGuest : _belleno.Common.ViewBasePopUp
    {
        /// <summary>
        /// Binding context of the form, so typed fields land here, and the plan callback writes the
        /// chosen plan into it before login sends it.
        /// </summary>
        private Guest _guest = new Guest();
        /// <summary>
        /// Starts as an empty SyncView and is replaced when LoadPlan's call returns, so a plan tap
        /// before that passes this initial instance's Data.
        /// </summary>
        SyncView<System.Collections.Generic.IEnumerable<PlansSignatureView>> _plans = new SyncView<System.Collections.Generic.IEnumerable<PlansSignatureView>>();

        public PopUpGuest()
        {
            InitializeComponent();

            // Leaves a 40-unit margin, e.g. a 400-wide screen gives a 360-wide popup.
            StacklayoutPopUp.WidthRequest = _belleno.Common.Session.DataDeviceAndApp.screenWidth - 40;

            this.BindingContext = _guest;

            // Each time this popup is built, the session gets a new StatusSyncView.
            _belleno.Common.Session.StatusSync = new StatusSyncView();

            // LoadPlan is async void, so the constructor returns without waiting for the plans.
            LoadPlan();
        }

        async void LoadPlan()
        {
            ServicePlansSignatureApi _servicePlansSignatureApi = new ServicePlansSignatureApi();
            _plans = await _servicePlansSignatureApi.GetAll(true);

            // All errors are joined with commas into one message, and the indicators below are
            // still switched afterwards.
            if (_plans.Errors.Any())
                await _messages.Show(string.Join(",", _plans.Errors.ToArray()));

            // Hides the loading image and shows the plan selector once the call has finished.
            ImageLoadingPlansSelect.IsVisible = true;
            ImageLoadingPlans.IsVisible = false;
        }

        private async void TapGestureRecognizerLoginGuest_TappedAsync(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The loading image is visible only while a login request runs, so repeated taps
            // during it return here.
            if (ImageLoadingGuest.IsVisible)
                return;

            GuestFluentValidation _validations = new GuestFluentValidation();

            var validaResults = _validations.Validate(_guest);

            if (validaResults.IsValid)
            {
                ServiceApi _service = new ServiceApi();

                ImageLoadingGuest.IsVisible = true;
                LabelGuest.IsVisible = false;

                // The local tables are created before the login call runs.
                DataBase db = new DataBase();
                db.CreateAllTables();

                // Only the guest argument is filled; the first two are passed as null.
                var response = await _service.LoginApiAsync(null, null, _guest);

                if (response)
                {
                    // On success the synchronize screen opens modally in guest mode, then every
                    // popup, this one included, is removed.
                    await Navigation.PushModalAsync(new Synchronize(guest:true));
                    await PopupNavigation.Instance.PopAllAsync();
                }
                else
                    await _messages.Show("Não foi possível entrar como convidado. Por favor, tente mais tarde ou entre em contato pelo canais abaixo");
            }
            else
                await _messages.Show(validaResults.Errors.Select(ew => ew.ErrorMessage).ToList());

            // Reached after success, failure and invalid input alike, restoring the label and
            // hiding the loading image.
            LabelGuest.IsVisible = true;
            ImageLoadingGuest.IsVisible = false;
        }


        protected async void TapGestureRecognizerClose_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync(animate:true);
        }

        private async void TapGestureRecognizerFacebook_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Launcher.OpenAsync(new Uri(@"https://www.facebook.com/examplecompany/?modal=admin_todo_tour"));
        }

        private async void TapGestureRecognizerYoutube_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Launcher.OpenAsync(new Uri(@"https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID"));
        }

        private async void TapGestureRecognizerInstagram_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Launcher.OpenAsync(new Uri(@"https://www.instagram.com/examplecompany/"));
        }

        private async void TapGestureRecognizer360_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Launcher.OpenAsync(new Uri(@"https://www.company.example"));
        }

        private async void TapGestureRecognizerWhatsapp_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Any exception from opening the messaging scheme is caught and shown as a message
            // instead.
            try
            {
                await Launcher.OpenAsync(new Uri($"whatsapp://send?phone=+5500000000000"));
            }
            catch (Exception)
            {
                await _messages.Show("Não foi possível enviar mensagem. Tente novamente");
            }
        }

        private async void TapGestureRecognizerPlan_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Passes whatever plan data is loaded; the chosen plan comes back through the callback
            // subscribed next.
            PopUpSelectPlans popUpSelectPlans = new PopUpSelectPlans(_plans.Data);
            popUpSelectPlans.CallbackEventHandlerSelectPlansSignature += CallbackEventHandlerSelectPlansSignature;
            await PopupNavigation.Instance.PushAsync(popUpSelectPlans);
        }

        private void CallbackEventHandlerSelectPlansSignature(object sender, PlansSignatureView e)
        {
            // Both the plan name and its id are copied onto the bound guest.
            _guest.PlanSignarure = e.Name;
            _guest.PlanSignarureId = e.PlansSignatureId;

            // The label shows the chosen name, and its color is set to the default label color.
            LabelSelectPlan.Text = e.Name;
            LabelSelectPlan.TextColor = ColorsApp.LabelDefault;
        }

        private async void TapGestureRecognizerSendMessageCommercial_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Opens the same messaging link as the handler above, with a different failure
            // message.
            try
            {
                await Launcher.OpenAsync(new Uri($"whatsapp://send?phone=+5500000000000"));
            }
            catch (Exception)
            {
                await _messages.Show("Não foi possível abrir o whatsApp. Tente novamente");
            }
        }
    }
}
