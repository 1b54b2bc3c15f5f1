/*
 * Lists the current sale's bank slips in a popup and either prints or shares them as PDF,
 * depending on the constructor's print flag. Tapping a row handles one slip by its installment
 * number, and the "all" button handles every slip at once. When sharing a new or synced sale, the
 * code calls Print with true and takes the path from the first entry of Session.File; for any
 * other sale it fetches the PDF from the bank slip history API. Each path turns on the affected
 * slips' loading indicators before the work and turns them off afterwards.
 */
using _belleno.Common;
using _belleno.Model.Global;
using _belleno.Print;
using _belleno.Service;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpBankSlipPrintAndShare : ViewBasePopUp
    {
        public PopUpBankSlipPrintAndShare(Boolean print = true, Boolean fromHistory = false, Guid? looseId = null)
        {
            InitializeComponent();

            _print = print;
            _fromHistory = fromHistory;
            _looseId = looseId;

            LabelTitle.Text = _print ? "Imprimir boletos" : "Compartilhar boletos";
            ButtonPrintShare.Text = _print ? "Todos" : "Todos";

            // The list and the "all" handlers both read Session.SaleCurrent.BankSlip, so the sale
            // in the session must be set before this popup is built.
            LW.ItemsSource = Session.SaleCurrent.BankSlip.ToObservableCollection();
            // With a single slip the "all" frame stays hidden, because tapping that one row
            // already covers it.
            FramePrintAll.IsVisible = Session.SaleCurrent.BankSlip.Count > 1;

            // The popup is kept 30 units narrower than the screen width held in the session.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
        }

        protected async void TapGestureRecognizerCancel_Tapped(System.Object sender, System.EventArgs e)
        {
            // The tap animation is awaited first, so it finishes before the popup is removed.
            await _animation.AnimateAsync(sender);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var s = (e.Item as Model.Financial.BankSlip);
            (sender as ListView).SelectedItem = null;

            s.IsVisibleLoading = true;
            // A 250 ms pause follows setting the indicator, before the print or share work starts.
            await Task.Delay(250);

            if (_print)
            {
                // The installment number picks this slip alone; the false flag is the value passed
                // on the print path, while the share path passes true.
                await PrintBankSlip.Print(null, false, s.InstallmentsNumber);
            }
            else
            {
                try
                {
                    FileView f = new FileView();

                    // If saletype is sales already sincronized and concluded
                    if (Session.SaleCurrent.New || Session.SaleCurrent.Sync)
                    {
                        await PrintBankSlip.Print(null, true, s.InstallmentsNumber);
                        // If Session.File is empty, FirstOrDefault returns null and reading
                        // FullPath throws, which the catch below turns into the retry message.
                        f.FullPath = Session.File.FirstOrDefault().FullPath;
                    }

                    // If saletype is sales pending on actually screen and does not concluded yet
                    else
                    {
                        // One bankslip
                        f = await _serviceBankSlipHistoryApi.GetPDF(s.BankSlipId);
                    }

                    var request = new ShareFileRequest();
                    request.Title = "Segue boleto(s)";
                    // The file is offered to the system share sheet with the PDF MIME type,
                    // whichever branch produced it.
                    request.File = new ShareFile(f.FullPath, "application/pdf");
                    await Share.RequestAsync(request);
                }
                catch (Exception)
                {
                    // Any failure lands here, and the indicator is still cleared afterwards
                    // because the catch does not return.
                    await _messages.Show("Não foi possível compartilhar. Tente novamente.");
                }
            }

            await Task.Delay(250);
            s.IsVisibleLoading = false;
        }

        void CheckBox_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            // This writes a session-wide flag, so the choice outlives the popup.
            Session.PrintReceipt = e.Value;
        }

        private async void TapGestureRecognizerPrintShareAll_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Every slip shows loading, since this handler acts on all of them.
            foreach (var item in Session.SaleCurrent.BankSlip)
            {
                item.IsVisibleLoading = true;
            }

            await Task.Delay(250);

            if (_print)
            {
                // A null installment number, unlike the row handler, means no single slip is
                // chosen.
                await PrintBankSlip.Print(null, false, null);
            }
            else
            {
                try
                {
                    FileView f = new FileView();

                    // If saletype is sales already sincronized and concluded
                    if (Session.SaleCurrent.New || Session.SaleCurrent.Sync)
                    {
                        await PrintBankSlip.Print(null, true, null);
                        f.FullPath = Session.File.FirstOrDefault().FullPath;
                    }

                    // If saletype is sales pending on actually screen and does not concluded yet
                    else
                    {
                        // If has more than one bankslip
                        if (Session.SaleCurrent.BankSlip.Count > 1)
                        {
                            // Or by loose id in case of a parent sale
                            if (_looseId != null)
                            {
                                // By loose id
                                f = await _serviceBankSlipHistoryApi.GetPDFAllByLooseId((Guid)_looseId);
                            }
                            else
                            {
                                // All
                                f = await _serviceBankSlipHistoryApi.GetPDFAll();
                            }
                        }

                        // One bankslip
                        else
                        {
                            // If the slip list is empty, FirstOrDefault yields null and the
                            // property access throws, which the catch handles.
                            f = await _serviceBankSlipHistoryApi.GetPDF(Session.SaleCurrent.BankSlip.FirstOrDefault().BankSlipId);
                        }
                    }

                    var request = new ShareFileRequest();
                    request.Title = "Segue boleto(s)";
                    request.File = new ShareFile(f.FullPath, "application/pdf");
                    await Share.RequestAsync(request);
                }
                catch (Exception)
                {
                    await _messages.Show("Não foi possível compartilhar. Tente novamente.");
                }
            }

            await Task.Delay(250);

            foreach (var item in Session.SaleCurrent.BankSlip)
            {
                item.IsVisibleLoading = false;
            }
        }

        /// <summary>
        /// The constructor always overwrites this default with its print argument.
        /// </summary>
        Boolean _print = true;
        ServiceBankSlipHistoryApi _serviceBankSlipHistoryApi = new ServiceBankSlipHistoryApi(null);
        private Boolean _fromHistory;
        /// <summary>
        /// For a sale that is neither new nor synced and has more than one slip, a non-null value
        /// switches "share all" to the loose-id endpoint instead of GetPDFAll.
        /// </summary>
        private Guid? _looseId;

        /// <summary>
        /// Returning true consumes the Android back press, so the cancel tap is the only way this
        /// popup closes in the shown code.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //Não permite o botão físico de voltar em Android
            return true;
        }
    }
}
