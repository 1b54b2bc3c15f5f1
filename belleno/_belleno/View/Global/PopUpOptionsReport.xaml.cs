/*
 * Offers report actions in a popup: closing, mailing the current report in one of two file types,
 * printing it, or sharing it as a PDF. Every handler first awaits the tap animation on the tapped
 * element. Mail requests are built from the endpoint and parameters the report left in Session, so
 * a report must already be loaded. Freight is the only report type that printing and sharing
 * render, while sharing sends whatever file comes first in Session.File.
 */
using FFImageLoading.Forms;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Print;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Mail;
using Xamarin.Essentials;
using System.Linq;
using System.Threading.Tasks;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpOptionsReport : ViewBasePopUp
    {
        /// <summary>
        /// One mail client and one report printer belong to each popup instance and are reused
        /// across taps.
        /// </summary>
        private SendMailAPI _mailService = new SendMailAPI();
        private PrintReport _printReport = new PrintReport();

        public PopUpOptionsReport()
        {
            this.InitializeComponent();
            // Bindings in the XAML resolve against the shared filters held in Session, not against
            // this page.
            this.BindingContext = Session.FiltersView;
        }
        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            await PopupNavigation.Instance.PopAsync(true);
        }
        protected async void TapGestureRecognizerXSLs_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The query gets sendmail=true and typeFile=2, then EndPointCurrentParamaters appended
            // as is; the handler below differs only in using typeFile=3.
            var url = string.Format($"{Session.EndPointCurrent}?sendmail=true&typeFile=2{Session.EndPointCurrentParamaters}");

            await _mailService.Send(url, true);
        }
        protected async void TapGestureRecognizerPDF_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            var url = string.Format($"{Session.EndPointCurrent}?sendmail=true&typeFile=3{Session.EndPointCurrentParamaters}");

            await _mailService.Send(url, true);
        }
        protected async void TapGestureRecognizerPrinter_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await _animation.AnimateAsync(sender);

            // Without a selected printer, the printer list opens instead and nothing prints, so
            // the user must tap again after choosing one.
            if (!Session.ParametersMobile.IsPrinterSelected)
            {
                await PopupNavigation.Instance.PushAsync(new Administration.Printers(), true);
                return;
            }

            // Any report type other than Freight falls through with no action.
            switch (Session.TypeReport)
            {
                case ETypeReport.Freight:
                    await _printReport.PrintFreight(false);
                    break;
            }
        }

        protected async void TapGestureRecognizerShare_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await StarLoading();

            try
            {
                Task printPdf;

                switch (Session.TypeReport)
                {
                    case ETypeReport.Freight:
                        // This passes true, where the printer handler passes false for the same
                        // report.
                        await _printReport.PrintFreight(true);

                        break;
                }

                printPdf = PrintBankSlip.Print(null, true);

                var request = new ShareFileRequest();

                request.Title = "Segue relatório";
                // If Session.File is empty, FirstOrDefault gives null and reading FullPath throws,
                // so the catch ends the loading and shows the error alert.
                request.File = new ShareFile(Session.File.FirstOrDefault().FullPath, "application/pdf");

                await Share.RequestAsync(request);
            }
            catch (Exception)
            {
                await EndLoading();
                await _messages.Show("Não foi possível compartilhar. Tente novamente.", true, ETypeAlert.Error, 1, true, false);
                return;
            }

            // Reached only when sharing worked: on a failure the catch ends the loading before its alert.
            await EndLoading(false, "Ação realizada com sucesso", false);
        }
    }
}
