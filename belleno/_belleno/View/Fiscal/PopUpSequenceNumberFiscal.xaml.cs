/*
 * Asks for the number of the last product (NF-e) or service (NFS-e) note issued and sends it to
 * the matching history API to update the sequence. The constructor flag picks the service and the
 * title text used in every message. On save the entry is checked, the save label is hidden while
 * the request runs, and the API's errors or a success alert are shown.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global.Resume;
using _belleno.Service;
using System;
using System.Linq;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Fiscal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSequenceNumberFiscal : ViewBasePopUp
    {
        #region variaveis

        /// <summary>
        /// Both services are built with a null argument, but only the one picked by _fiscalInvoice
        /// is ever called.
        /// </summary>
        private ServiceFiscalInvoiceHistoryApi _serviceFiscalInvoiceApi = new ServiceFiscalInvoiceHistoryApi(null);
        private ServiceNFSeHistoryApi _serviceNFSeApi = new ServiceNFSeHistoryApi(null);
        private bool _fiscalInvoice;
        private string _originTitle = "NF-e (nota de produto)";

        #endregion

        #region construtor

        public PopUpSequenceNumberFiscal(bool fiscalInvoice)
        {
            InitializeComponent();

            _fiscalInvoice = fiscalInvoice;
            // True selects the product note text, false the service note text.
            _originTitle = fiscalInvoice ? "NF-e (nota de produto)" : "NFS-e (nota de serviço)";

            // Leaves a 30-unit margin, e.g. a 390-wide screen gives a 360-wide popup.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
            LabelAtualSequence.Text = "Informe o numero da última " + _originTitle + " emitida";
        }

        #endregion

        #region metodos

        /// <summary>
        /// Only plays the tap animation; no update is made here.
        /// </summary>
        protected async void TapGestureRecognizerUpdate_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
        }

        /// <summary>
        /// Returning true consumes the back press, so the popup cannot be closed that way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        async void TapGestureRecognizer_Tapped(System.Object sender, System.EventArgs e)
        {
            //animacao do botao
            await _animation.AnimateAsync(sender);

            // Rejects empty text and any value ToInt turns into 0.
            if (string.IsNullOrEmpty(EntrySystemSequence.Text) || EntrySystemSequence.Text.ToInt() == 0)
            {
                await _messages.Show("Informe a última " + _originTitle + " emitida", true, ETypeAlert.Warning);
                return;
            }

            //se LabelSave esta visivel
            if (LabelSave.IsVisible)
            {
                //travar
                ImageLoading.IsVisible = true;
                // Hiding LabelSave works as a lock: taps during the request fail the visibility
                // check and send nothing.
                LabelSave.IsVisible = false;

                SyncViewResponse syncViewResponse;

                if (_fiscalInvoice)
                {
                    //atualizar
                    syncViewResponse = await _serviceFiscalInvoiceApi.UpdateSequence(EntrySystemSequence.Text.ToInt());
                }
                else
                {
                    //atualizar
                    syncViewResponse = await _serviceNFSeApi.UpdateSequence(EntrySystemSequence.Text.ToInt());
                }

                //se retornou erros
                if (syncViewResponse.Errors.Any())
                    //exibir falha
                    await _messages.Show(string.Join(",", syncViewResponse.Errors.ToArray()), true, ETypeAlert.Warning, 1, true);
                else
                    //exibir sucesso
                    await _messages.Show("Sequência " + _originTitle + " atualizada", true, ETypeAlert.Success, 1, true);

                //liberar
                LabelSave.IsVisible = true;
                // Restored after either outcome so the user can try again.
                ImageLoading.IsVisible = false;
            }
        }

        #endregion
    }
}
