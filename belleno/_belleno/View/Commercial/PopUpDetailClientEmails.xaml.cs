/*
 * Edits a client's e-mail settings for sales, bank slips and fiscal invoices in a popup bound
 * straight to the client object passed in, so every change the user makes is written onto that
 * object at once. The constructor copies the six fields before binding. Checkbox handlers enable
 * each address row, tap handlers copy the main Email into a row, and Save closes while Cancel
 * first restores the copy.
 */
using System;
using System.Net.Mail;
using _belleno.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Commercial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpDetailClientEmails : ViewBasePopUp
    {
        protected Model.Commercial.Client _selected;
        // The e-mail fields as the popup found them; Cancel puts them back.
        readonly Model.Commercial.Client _opened;

        public event EventHandler<Model.Commercial.Client> CallbackEventClientEmails;

        public PopUpDetailClientEmails(Model.Commercial.Client Client)
        {
            InitializeComponent();
            
            _selected = Client;
            // Taken before BindingContext is set, so no binding write can reach the copy; only
            // these six fields are copied, and the other properties of the new Client keep their
            // defaults.
            _opened = new Model.Commercial.Client { SendMailSales = Client.SendMailSales, EmailSales = Client.EmailSales, SendMailBankSlip = Client.SendMailBankSlip,
                EmailBankSlip = Client.EmailBankSlip, SendMailFiscalInvoice = Client.SendMailFiscalInvoice, EmailFiscalInvoice = Client.EmailFiscalInvoice };

            BindingContext = _selected;
        }

        private void CheckBoxSendMailSales_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // Unchecking only disables the row; the address already typed stays on the client.
            StackLayoutSendMailSales.IsEnabled = e.Value;
        }

        private void CheckBoxSendMailBankSlip_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            StackLayoutSendMailBankSlip.IsEnabled = e.Value;
        }

        private void CheckBoxSendMailFiscalInvoice_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            StackLayoutSendMailFiscalInvoice.IsEnabled = e.Value;
        }

        private void TapGestureRecognizerSendMailSales_Tapped(object sender, EventArgs e)
        {
            // Overwrites whatever sales address was there with the client's main Email.
            _selected.EmailSales = _selected.Email;
        }

        private void TapGestureRecognizerSendMailBankSlip_Tapped(object sender, EventArgs e)
        {
            _selected.EmailBankSlip = _selected.Email;
        }

        private void TapGestureRecognizerSendMailFiscalInvoice_Tapped(object sender, EventArgs e)
        {
            _selected.EmailFiscalInvoice = _selected.Email;
        }

        protected async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Nothing is copied here, since the bindings already wrote the edits onto _selected.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            // Runs after the animation but before the pop, so OnDisappearing hands subscribers the
            // restored values.
            _selected.SendMailSales = _opened.SendMailSales;
            _selected.EmailSales = _opened.EmailSales;
            _selected.SendMailBankSlip = _opened.SendMailBankSlip;
            _selected.EmailBankSlip = _opened.EmailBankSlip;
            _selected.SendMailFiscalInvoice = _opened.SendMailFiscalInvoice;
            _selected.EmailFiscalInvoice = _opened.EmailFiscalInvoice;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Runs on every close, Save and Cancel alike, so subscribers always receive the same
            // instance; Cancel has already put back the fields the bindings had changed.
            CallbackEventClientEmails?.Invoke(this, _selected);
        }
    }
}
