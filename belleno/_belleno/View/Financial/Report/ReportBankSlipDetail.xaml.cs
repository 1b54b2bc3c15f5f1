/*
 * Shows one bank slip in a popup whose bindings read straight from the slip passed in, and offers
 * four tap actions on it. The cancel tap animates the tapped element and then pops the popup,
 * while the other three hand the slip's cell phone or address to the device through
 * Xamarin.Essentials and show an error alert if the launch throws.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using static _belleno.Common.Session;
using _belleno.Model.Commercial.Resume;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace _belleno.View.Financial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportBankSlipDetail : ViewBasePopUp
    {
        private TopBankSlip _entity;

        public ReportBankSlipDetail(TopBankSlip bankSlip)
        {
            InitializeComponent();

            _entity = bankSlip;

            BindingContext = _entity;

            // Keeps a 30-unit margin: a 360 screen width gives a 330 popup.
            StacklayoutPopUp.WidthRequest = DataDeviceAndApp.screenWidth - 30;
        }
        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // The popup closes only after the tap animation finishes.
            await PopupNavigation.Instance.PopAsync(true);
        }

        private async void TapGestureRecognizerSendMessage_Tapped(object sender, EventArgs e)
        {
            try
            {                   
                // CellPhone is appended as is after the fixed +55 prefix.
                await Launcher.OpenAsync(new Uri(@"whatsapp://send?phone=+55" + _entity.CellPhone));
            }
            catch (Exception)
            {
                await _messages.Show("Não foi possível enviar mensagem. Tente novamente", true, ETypeAlert.Error);
            }

        }

        private async void TapGestureRecognizerDialer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Open is synchronous, so the catch sees failures such as a device unable to dial.
                PhoneDialer.Open(_entity.CellPhone);
            }
            catch (Exception)
            {
                await _messages.Show("Não é possível ligar. Tente novamente.", true, ETypeAlert.Error);
            }
        }

        private async void TapGestureRecognizerNaviagation_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The address goes into the geo query without escaping.
                await Launcher.OpenAsync($"geo://?q={_entity.Address}");
            }
            catch (Exception)
            {
                await _messages.Show("Não é possível iniciar a navegação até o endereço.", true, ETypeAlert.Error);
            }
        }

     
    }
}
