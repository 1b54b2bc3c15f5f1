/*
 * Three tap handlers pass the contact data in the popup's _entity to outside apps: WhatsApp, the
 * phone dialer and a maps app. Each launch sits inside a try, so a failure shows an error alert
 * through _messages and does not escape the async void handler.
 */
using System;
using _belleno.Common;
using static _belleno.Common.Enums;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    public partial class PopUpDetailClient : ViewBasePopUp
    {
        #region Methods
        private async void TapGestureRecognizerSendMessage_Tapped(object sender, EventArgs e)
        {
            try
            {
                await Launcher.OpenAsync(new Uri($"whatsapp://send?phone=+55{_entity.CellPhone}"));
            }
            catch (Exception)
            {
                await _messages.Show("Não foi possível enviar mensagem. Tente novamente"
                    , true, ETypeAlert.Error);
            }
        }
        private async void TapGestureRecognizerDialer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Opening the dialer is synchronous; only the alert below is awaited.
                PhoneDialer.Open(_entity.CellPhone);
            }
            catch (Exception)
            {
                await _messages.Show("Não é possível ligar. Tente novamente."
                    , true, ETypeAlert.Error);
            }
        }
        private async void TapGestureRecognizerNaviagation_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Only Street goes into the geo query.
                await Launcher.OpenAsync($"geo://?q={_entity.Street}");
            }
            catch (Exception)
            {
                await _messages.Show("Não é possível iniciar a navegação até o endereço."
                    , true, ETypeAlert.Error);
            }
        }
        #endregion
    }
}
