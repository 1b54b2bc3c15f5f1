/*
 * Calls a web-service endpoint that sends an e-mail, then reports the result to the user with an
 * alert and a vibration. Send first pushes a loading popup, builds a two-line message and also
 * records it as an alert. SendV2 shows no loading popup, builds one line and records nothing. Both
 * take the alert type from the boolean the service returns: Warning on success, Error on failure.
 */
using static _belleno.Common.Enums;
using _belleno.Service;
using System.Collections.Generic;
using System.Threading.Tasks;
using _belleno.Common;
using _belleno.View.Common;
using Rg.Plugins.Popup.Services;

namespace _belleno.Mail
{
    public class SendMailAPI
    {
        private ServiceApi _serviceApi = new ServiceApi();
        private Messages _messages = new Messages();
        public async Task Send(string endPoint, bool closePopUp = true)
        {
            await PopupNavigation.Instance.PushAsync(new Loading());
            var hasSend = await _serviceApi.GetWSGeneric(endPoint);
            var messages = new List<string>
                        {
                            hasSend ? "Enviado e-mail" : "Erro ao enviar e-mail",
                            hasSend ? "Aguarde 1 minuto e verifique sua caixa de entrada" : "Verifique os alertas na tela principal do 360 (ícone sininho)"
                        };
            await _messages.Show(messages, eTypeAlert: (hasSend ? ETypeAlert.Warning : ETypeAlert.Error), openVibrate: true, addAlert: true, closePopUp: closePopUp);
            Vibrate.VibrateDevice();
        }

        public async Task SendV2(string endPoint)
        {
            var hasSend = await _serviceApi.GetWSGeneric(endPoint);
            var messages = new List<string>
                        {
                            hasSend ? "Enviado e-mail" : "Erro ao enviar e-mail",
                        };
            // Here addAlert and closePopUp are fixed to false, whereas Send lets its caller choose
            // closePopUp.
            await _messages.Show(messages, eTypeAlert: (hasSend ? ETypeAlert.Warning : ETypeAlert.Error), openVibrate: true, addAlert: false, closePopUp: false);
            Vibrate.VibrateDevice();
        }
    }
}
