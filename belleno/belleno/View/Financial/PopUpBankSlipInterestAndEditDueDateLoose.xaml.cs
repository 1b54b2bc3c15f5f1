/*
 * Handles the taps on a popup that generates bank slips for a loose sale, then lets the user share
 * or print them. Generation checks the entered value against a minimum of 10 and the company cap,
 * calls the bank-slip service, and on success fills interest settings and shows the slip list,
 * due-date and save sections. Most state lives in the static Session, whose SaleCurrent.BankSlip
 * list drives the layout and the share and print branching. Share and print send multiple slips to
 * a separate popup with _looseId and handle a single slip directly.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Service;
using _belleno.Repository;
using _belleno.Model.Financial;
using _belleno.View.Global;
using System.Threading.Tasks;
using System.Linq;
using _belleno.Model.Global;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using _belleno.View.Financial;
using _belleno.Print;
using System.IO;
using _belleno.View.Administration;

namespace _belleno.View.Financial
{
    public partial class PopUpBankSlipInterestAndEditDueDateLoose : ViewBasePopUp
    {
        private async void TapGestureRecognizerGenerate_Tapped(object sender, EventArgs e)
        {
            // Rejects any value under 10, so 9.99 or 0 stops here before any limit or service
            // check.
            if (Session.SaleCurrent.InputValue <= 0 || Session.SaleCurrent.InputValue < 10)
            {
                await _messages.Show("Verifique o valor. Valor mínimo por boleto R$10,00", true, ETypeAlert.Error);

                return;
            }

            // A cap of zero or less means no limit; with a cap of 500, an input of 600 is refused.
            if (Session.Company.MaxValueBankSlip > 0 && Session.SaleCurrent.InputValue > Session.Company.MaxValueBankSlip)
            {
                await _messages.Show($"Valor do boleto acima do permitido para sua empresa. Você pode gerar boletos até {Session.Company.MaxValueBankSlip.FormatBRLSign()}. Para aumentar o limite entre em contato com o nosso suporte", true, ETypeAlert.Error);

                return;
            }

            // The visible confirm image works as a busy flag, so repeated taps during generation
            // return early instead of generating twice.
            if (ImageConfirm.IsVisible)
            {
                return;
            }

            ImageConfirm.IsVisible = true;
            LabelConfirm.IsVisible = false;

            // The short delay gives the confirm image time to render before the generation call.
            await Task.Delay(500);
            if (Session.SaleCurrent.Client.IsBankSlipAble() && Session.Company.IsBankSlipAble())
            {
                // The entered value becomes the sale's final value before generation, and the
                // input is cleared afterwards.
                Session.SaleCurrent.ValueFinalSaleWithDiscount = Session.SaleCurrent.InputValue;
                Session.SaleCurrent.InputValue = 0;
                // Interest settings are reset to a fresh object before every generation attempt.
                Session.BankSlipInterest = new BankSlipInterest();
                var serviceBankSlip = new ServiceBankSlip();
                bool response = await serviceBankSlip.Generate();
                // On failure the controls are restored and the user is sent back to the main page
                // that matches the company's loose-slip mode.
                if (!response)
                {
                    LabelConfirm.IsVisible = true;
                    ImageConfirm.IsVisible = false;

                    await _messages.Show("Não foi possível gerar o(s) boletos. Verifique os alertas na tela principal do 360 (ícone sininho)", true, ETypeAlert.Error, 1, true);

                    if (Session.Company.LooseBankSlip)
                    {
                        Application.Current.MainPage = new MainPageLooseBankSlip();
                    }
                    else
                    {
                        Application.Current.MainPage = new MainPage(EDirectTo.Main);
                    }
                }
                else
                {
                    var repBankSlipDefaultInterestFineDiscount = new Repository<BankSlipDefaultInterestFineDiscount>();
                    // When the flag is set, interest, monthly percent, discount and protest days
                    // come from the stored defaults rather than from the values currently set.
                    if (Session.BankSlipInterest.IsSetByDefaulInterestFineDiscount)
                    {
                        var defaultConfigurations = repBankSlipDefaultInterestFineDiscount.GetFirst();
                        // If no defaults are stored yet, an empty record is saved, so later reads
                        // find one.
                        if (defaultConfigurations == null)
                        {
                            defaultConfigurations = new BankSlipDefaultInterestFineDiscount();
                            repBankSlipDefaultInterestFineDiscount.Add(defaultConfigurations);
                        }

                        Session.BankSlipInterest.PercentInterest = defaultConfigurations.PercentInterest;
                        Session.BankSlipInterest.PercentMonth = defaultConfigurations.PercentMonth;
                        Session.BankSlipInterest.PercentDiscount = defaultConfigurations.PercentDiscount;
                        Session.BankSlipInterest.DaysToProtest = defaultConfigurations.DaysToProtest;
                    }
                    Session.BankSlipInterest.InputValueDetail = $"{Session.SaleCurrent.ValueFinalSaleWithDiscountAndOthersValues.FormatBRLSign()} / {Session.SaleCurrent.InputValue.FormatBRLSign()}";

                    LW.ItemsSource = Session.SaleCurrent.BankSlip;
                    // Height grows by 75 per slip, for example 3 slips give 225.
                    LW.HeightRequest = Session.SaleCurrent.BankSlip.Count * 75;

                    // A fixed due date can only be chosen when there is more than one slip.
                    StackLayoutFixDate.IsVisible = Session.SaleCurrent.BankSlip.Count > 1;

                    // Leaves a 30-unit margin against the device screen width.
                    StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;

                    // Prevents choosing a due date earlier than now.
                    DatePickerDueDate.MinimumDate = DateTime.Now;

                    SetCheck(false);

                    // Swaps the generate frame for the list, save and slip sections once the slips
                    // exist.
                    FrameGenerate.IsVisible = false;
                    StackLayoutList.IsVisible = true;
                    StackLayoutSave.IsVisible = true;
                    StackLayoutBankSlip.IsVisible = true;
                }
            }
        }

        private async void TapGestureRecognizerCancelToMain_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // All open popups are closed before the main page is replaced.
            await PopupNavigation.Instance.PopAllAsync();

            if (Session.Company.LooseBankSlip)
            {
                Application.Current.MainPage = new MainPageLooseBankSlip();
            }
            else
            {
                Application.Current.MainPage = new MainPage(EDirectTo.Main);
            }
        }

        private async void TapGestureRecognizerShareBankSlip_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            ImageLoadingImageShareBankSlip.IsVisible = true;
            ImageShareBankSlip.IsVisible = false;
            try
            {
                // Several slips are handed to the print-and-share popup with its first flag false.
                // A single slip is downloaded as a PDF and sent to the system share sheet.
                if (Session.SaleCurrent.BankSlip.Count > 1)
                {
                    await PopupNavigation.Instance.PushAsync(new PopUpBankSlipPrintAndShare(false, false, _looseId));
                }
                else
                {
                    await Task.Delay(500);

                    FileView pdf = await _serviceBankSlipHistoryApi.GetPDF(Session.SaleCurrent.BankSlip.FirstOrDefault().BankSlipId);

                    await Share.RequestAsync(new ShareFileRequest
                    {
                        Title = "Segue boleto",
                        File = new ShareFile(pdf.FullPath, "application/pdf")

                    });
                }
            }
            catch (Exception)
            {
                // Any failure in download or sharing only shows this message, and the icons below
                // are still restored.
                await _messages.Show("Não foi possível gerar o(s) boleto(s) para compartilhamento. Aguarde 5 segundos e tente novamente", true, ETypeAlert.Error);
            }

            ImageShareBankSlip.IsVisible = true;
            ImageLoadingImageShareBankSlip.IsVisible = false;
        }

        private async void TapGestureRecognizerPrintBankSlip_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Without a selected printer, the printer picker opens and nothing is printed on this
            // tap.
            if (!Session.ParametersMobile.IsPrinterSelected)
            {
                await PopupNavigation.Instance.PushAsync(new Printers());

                return;
            }

            ImageLoadingImageCompletePrint.IsVisible = true;
            ImageCompletePrint.IsVisible = false;

            // The call returns error text, and an empty or null result means the slips were
            // prepared successfully.
            string returnGetToPrint = await _serviceBankSlipHistoryApi.GetToPrintAllByLooseId(_looseId);
            if (!string.IsNullOrEmpty(returnGetToPrint))
            {
                await _messages.Show($"Erro tentar gerar os boletos para impressão. {returnGetToPrint}", true, ETypeAlert.Error);

                // Restores the print icon before returning so the button is usable again.
                ImageLoadingImageCompletePrint.IsVisible = false;
                ImageCompletePrint.IsVisible = true;

                return;
            }
            
            // Several slips go to the popup with its first flag true, and a single slip prints
            // directly.
            if (Session.SaleCurrent.BankSlip.Count > 1)
            {
                await PopupNavigation.Instance.PushAsync(new PopUpBankSlipPrintAndShare(true, false, _looseId));
            }
            else
            {
                await PrintBankSlip.Print();
            }

            ImageLoadingImageCompletePrint.IsVisible = false;
            ImageCompletePrint.IsVisible = true;
        }
    }
}
