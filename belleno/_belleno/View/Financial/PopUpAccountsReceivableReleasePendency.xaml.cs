/*
 * Shows one client's receivables in a popup with four tabs: pending, upcoming and paid
 * installments, plus bank slips. The constructor binds the entity, fills every list through
 * LoadReleases and then picks the pending or upcoming tab as the start. Tapping an installment
 * opens an edit popup whose callback may set _reload. When this popup disappears with _reload set,
 * it raises its own callback with true so the opener can refresh. The share and send handlers each
 * use their loading image as a busy flag while a PDF or mail request runs.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Mail;
using _belleno.Model.Financial;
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
	public partial class PopUpAccountsReceivableReleasePendency : ViewBasePopUp
    {
        /// <summary>
        /// Raised only from OnDisappearing and only when _reload is set, so subscribers always
        /// receive true.
        /// </summary>
        public EventHandler<bool> CallbackEventHandlerAccountsReceivableReleasePendency;
        private ServiceAccountsReceivableApi _serviceAccountsReceivableApi;
        private SendMailAPI _sendMailAPI;
        /// <summary>
        /// Latches to true once any edited installment comes back paid. Later edits with other
        /// statuses never reset it.
        /// </summary>
        private bool _reload;
        private CleintAccountsReceivablePendency _entity;
        public PopUpAccountsReceivableReleasePendency(CleintAccountsReceivablePendency entity, Boolean isPendencyDefault = true)
        {
            _serviceAccountsReceivableApi = new ServiceAccountsReceivableApi();
            _sendMailAPI = new SendMailAPI();
            InitializeComponent();
            // The bank slip template is set here, before LoadReleases assigns the bank slip items.
            LWBankSlip.ItemTemplate = CreateBankSlipItemTemplate();
            // Keeps a 30-unit margin against the device screen, so a 400-wide screen gives a
            // 370-wide popup.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;
            StacklayoutPopUp.HeightRequest = Session.DataDeviceAndApp.screenHeight - 30;
            _entity = entity;
            BindingContext = _entity;
            // Must run before the tab selection below, because the footer reads the IsVisible
            // values of LWPendency and LWNext, which LoadReleases sets. It contains no await, so
            // it finishes before the constructor continues.
            LoadReleases();
                       
            // Selects the tab shown first. The bank slip and paid stacks are not touched here, so
            // they keep whatever visibility they already had.
            if (isPendencyDefault)
            {
                LabelPendency.FontFamily = "Oxygen-Bold";
                LabelPendency.TextColor = ColorsApp.LabelHeaderFlow;
                LabelNext.FontFamily = "Oxygen-Regular";
                LabelNext.TextColor = ColorsApp.LabelDefault;
                StackLayoutPendency.IsVisible = true;
                StackLayoutNext.IsVisible = false;
                // The footer is shown only when the selected tab's list is visible.
                StackLayoutFooter.IsVisible = LWPendency.IsVisible;
            }
            else
            {
                LabelNext.FontFamily = "Oxygen-Bold";
                LabelNext.TextColor = ColorsApp.LabelHeaderFlow;
                LabelPendency.FontFamily = "Oxygen-Regular";
                LabelPendency.TextColor = ColorsApp.LabelDefault;
                StackLayoutPendency.IsVisible = false;
                StackLayoutNext.IsVisible = true;
                StackLayoutFooter.IsVisible = LWNext.IsVisible;
            }
        }

        async void LoadReleases()
        {
            // Copies sale-level data onto each installment so the flattened rows can show it. This
            // changes the objects inside the bound entity.
            foreach(var ar in _entity.AccountsReceivablePaid)
            {
                foreach(var ard in ar.AccountsReceivableRelease)
                {
                    ard.Salesman = ar.Salesman;
                    ard.DateSale = ar.DateSale;
                    ard.ValueFinalSaleWithDiscount = ar.ValueFinalSaleWithDiscount;
                }
            }
            // Flattens installments across sales and sorts them by scheduled date. For example,
            // sales with 3 and 2 installments give 5 rows, interleaved by date.
            LWPaid.ItemsSource = _entity.AccountsReceivablePaid.SelectMany(ew => ew.AccountsReceivableRelease).OrderBy(ew => ew.DateScheduled);
            // Visibility depends on whether any sale exists, not on how many flattened rows there
            // are.
            LWPaid.IsVisible = _entity.AccountsReceivablePaid.Any();
            LabelLWEmptyPaid.IsVisible = !LWPaid.IsVisible;

            // Same enrichment and flattening as for paid, applied to the pending sales.
            foreach (var ar in _entity.AccountsReceivablePendency)
            {
                foreach (var ard in ar.AccountsReceivableRelease)
                {
                    ard.Salesman = ar.Salesman;
                    ard.DateSale = ar.DateSale;
                    ard.ValueFinalSaleWithDiscount = ar.ValueFinalSaleWithDiscount;
                }
            }
            LWPendency.ItemsSource = _entity.AccountsReceivablePendency.SelectMany(ew => ew.AccountsReceivableRelease).OrderBy(ew => ew.DateScheduled);
            LWPendency.IsVisible = _entity.AccountsReceivablePendency.Any();
            LabelLWEmptyPendency.IsVisible = !LWPendency.IsVisible;

            // Same enrichment and flattening, applied to the upcoming sales.
            foreach (var ar in _entity.AccountsReceivableNext)
            {
                foreach (var ard in ar.AccountsReceivableRelease)
                {
                    ard.Salesman = ar.Salesman;
                    ard.DateSale = ar.DateSale;
                    ard.ValueFinalSaleWithDiscount = ar.ValueFinalSaleWithDiscount;
                }
            }
            LWNext.ItemsSource = _entity.AccountsReceivableNext.SelectMany(ew => ew.AccountsReceivableRelease).OrderBy(ew => ew.DateScheduled);
            LWNext.IsVisible = _entity.AccountsReceivableNext.Any();
            LabelLWEmptyNext.IsVisible = !LWNext.IsVisible;

            // Bank slips are bound as they are, with no flattening or sorting.
            LWBankSlip.ItemsSource = _entity.BankSlip;
            LWBankSlip.IsVisible = _entity.BankSlip.Any();
            LabelLWBankSlip.IsVisible = !LWBankSlip.IsVisible;
        }

        /// <summary>
        /// Closes the popup on top of the Rg.Plugins popup stack after the tap animation plays.
        /// </summary>
        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.
                PopAsync(true);
        }

        /// <summary>
        /// Runs when the edit popup reports back. Only Paid or PaidWithAdictionls turns _reload on.
        /// For example, a Pending result leaves _reload unchanged. The popup on top of the stack is
        /// then popped.
        /// </summary>
        async void CallbackEventHandlerAccountsReceivableReleaseEdit(object sender, AccountsReceivableRelease e)
        {
            _reload = _reload || e.StatusAccountPayableReceivable == EStatusAccountPayableReceivable.Paid || 
                e.StatusAccountPayableReceivable == EStatusAccountPayableReceivable.PaidWithAdictionls;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.
                PopAsync(true);
        }

        /// <summary>
        /// The owner is notified only when an installment was marked paid. Closing without such a
        /// change raises nothing.
        /// </summary>
        protected override void OnDisappearing()
        {
            if(_reload)
            CallbackEventHandlerAccountsReceivableReleasePendency?.Invoke(this, _reload);
            base.OnDisappearing();
        }

        /// <summary>
        /// Does nothing if this tab is already shown. Otherwise it restyles all four headers and
        /// shows only this tab's stack, so exactly one tab stays visible.
        /// </summary>
        void TapGestureRecognizerPendency_Tapped(object sender, EventArgs e)
        {
            if (StackLayoutPendency.IsVisible) return;
            LabelPendency.FontFamily = "Oxygen-Bold";
            LabelPendency.TextColor = ColorsApp.LabelHeaderFlow;
            LabelNext.FontFamily = "Oxygen-Regular";
            LabelNext.TextColor = ColorsApp.LabelDefault;
            LabelBankSlip.FontFamily = "Oxygen-Regular";
            LabelBankSlip.TextColor = ColorsApp.LabelDefault;
            LabelPaid.FontFamily = "Oxygen-Regular";
            LabelPaid.TextColor = ColorsApp.LabelDefault;
            StackLayoutPendency.IsVisible = true;
            StackLayoutNext.IsVisible = false;
            StackLayoutBankSlip.IsVisible = false;
            StackLayoutPaid.IsVisible = false;
            // The footer follows whether the pending list has items.
            StackLayoutFooter.IsVisible = LWPendency.IsVisible;
        }

        /// <summary>
        /// Mirrors the pending handler, but selects the upcoming tab.
        /// </summary>
        void TapGestureRecognizerNext_Tapped(object sender, EventArgs e)
        {
            if (StackLayoutNext.IsVisible) return;
            LabelPendency.FontFamily = "Oxygen-Regular";
            LabelPendency.TextColor = ColorsApp.LabelDefault;
            LabelBankSlip.FontFamily = "Oxygen-Regular";
            LabelBankSlip.TextColor = ColorsApp.LabelDefault;
            LabelNext.FontFamily = "Oxygen-Bold";
            LabelNext.TextColor = ColorsApp.LabelHeaderFlow;
            LabelPaid.FontFamily = "Oxygen-Regular";
            LabelPaid.TextColor = ColorsApp.LabelDefault;
            StackLayoutNext.IsVisible = true;
            StackLayoutPendency.IsVisible = false;
            StackLayoutBankSlip.IsVisible = false;
            StackLayoutPaid.IsVisible = false;
            // The footer follows whether the upcoming list has items.
            StackLayoutFooter.IsVisible = LWNext.IsVisible;
        }

        /// <summary>
        /// Mirrors the other tab handlers, but selects the bank slip tab.
        /// </summary>
        void TapGestureRecognizerBankSlip_Tapped(object sender, EventArgs e)
        {
            if (StackLayoutBankSlip.IsVisible) return;
            LabelBankSlip.FontFamily = "Oxygen-Bold";
            LabelBankSlip.TextColor = ColorsApp.LabelHeaderFlow;
            LabelPendency.FontFamily = "Oxygen-Regular";
            LabelPendency.TextColor = ColorsApp.LabelDefault;
            LabelNext.FontFamily = "Oxygen-Regular";
            LabelNext.TextColor = ColorsApp.LabelDefault;
            LabelPaid.FontFamily = "Oxygen-Regular";
            LabelPaid.TextColor = ColorsApp.LabelDefault;
            StackLayoutNext.IsVisible = false;
            StackLayoutPendency.IsVisible = false;
            StackLayoutBankSlip.IsVisible = true;
            StackLayoutPaid.IsVisible = false;
            StackLayoutFooter.IsVisible = LWBankSlip.IsVisible;
        }

        /// <summary>
        /// Mirrors the other tab handlers, but selects the paid tab.
        /// </summary>
        void TapGestureRecognizerPaid_Tapped(object sender, EventArgs e)
        {
            if (StackLayoutPaid.IsVisible) return;
            LabelBankSlip.FontFamily = "Oxygen-Regular";
            LabelBankSlip.TextColor = ColorsApp.LabelDefault;
            LabelPendency.FontFamily = "Oxygen-Regular";
            LabelPendency.TextColor = ColorsApp.LabelDefault;
            LabelNext.FontFamily = "Oxygen-Regular";
            LabelNext.TextColor = ColorsApp.LabelDefault;
            LabelPaid.FontFamily = "Oxygen-Bold";
            LabelPaid.TextColor = ColorsApp.LabelHeaderFlow;
            StackLayoutNext.IsVisible = false;
            StackLayoutPendency.IsVisible = false;
            StackLayoutBankSlip.IsVisible = false;
            StackLayoutPaid.IsVisible = true;
            StackLayoutFooter.IsVisible = LWPaid.IsVisible;
        }

        /// <summary>
        /// The sender is the tapped Frame, and its BindingContext is the bank slip row. Client
        /// name, document and phone come from the entity and are written onto that row object
        /// before the detail popup opens with it.
        /// </summary>
        async void LWBankSlip_ItemTapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            Object myObject = (sender as Frame).BindingContext;
            var bs = myObject as Model.Financial.Resume.BankSlipView;
            bs.Client = _entity.Name;
            bs.Document = _entity.Document;
            bs.CellPhone = _entity.CellPhone;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.
                PushAsync(new PopUpBankSlipDetail(bs, 30), true);
        }

        /// <summary>
        /// The sender Frame's BindingContext is the installment. The handler subscribes to the edit
        /// popup's callback before pushing it, so the popup's result reaches
        /// CallbackEventHandlerAccountsReceivableReleaseEdit and can set _reload.
        /// </summary>
        async void LW_ItemTapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            Object myObject = (sender as Frame).BindingContext;
            var entity = myObject as AccountsReceivableRelease;
            var popup = new PopUpAccountsReceivableReleaseEdit(entity);
            popup.CallbackEventHandlerAccountsReceivableReleaseEdit += CallbackEventHandlerAccountsReceivableReleaseEdit;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.
                PushAsync(popup, true);
        }

        /// <summary>
        /// The loading image doubles as the busy flag. The check comes after the animation, and the
        /// flag is set before the first await that follows it, so taps during the 500 ms delay or
        /// the download return at once.
        /// </summary>
        async void TapGestureRecognizerShare_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            if (ImageLoadingShare.IsVisible) return;
            ImageLoadingShare.IsVisible = true;
            LabelShare.IsVisible = false;
            await Task.Delay(500);
            try
            {
                // Fetches the client's summary PDF by ClientId and hands its local path to the
                // platform share sheet with the PDF MIME type.
                var file = await _serviceAccountsReceivableApi.GetPDFResume(_entity.ClientId);
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = "Segue resumo",
                    File = new ShareFile(file.FullPath, "application/pdf")
                });
            }
            catch (Exception)
            {
                // Any exception from the download or the share becomes an error alert. Execution
                // then falls through, so the label and image are restored on both paths.
                await _messages.Show("Não foi possível compartilhar. Tente novamente.", true, ETypeAlert.Error, 1, false, false);
            }
            LabelShare.IsVisible = true;
            ImageLoadingShare.IsVisible = false;
        }

        /// <summary>
        /// Asks the backend to mail the summary with sendMailToClient=true, using the same
        /// loading-image guard as sharing.
        /// </summary>
        async void TapGestureRecognizerSendClient_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            if (ImageLoadingSendClient.IsVisible) return;
            ImageLoadingSendClient.IsVisible = true;
            LabelSendClient.IsVisible = false;
            await Task.Delay(500);
            await _sendMailAPI.SendV2($"{EndPoint.AccountsReceivable}/print-resume-send-mail?clientId={_entity.ClientId}&sendMailToClient=true");
            LabelSendClient.IsVisible = true;
            ImageLoadingSendClient.IsVisible = false;
        }

        /// <summary>
        /// Same endpoint as sending to the client, but with sendMailToClient=false.
        /// </summary>
        async void TapGestureRecognizerSendMail_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            if (ImageLoadingSendMail.IsVisible) return;
            ImageLoadingSendMail.IsVisible = true;
            LabelSendMail.IsVisible = false;
            await Task.Delay(500);
            await _sendMailAPI.SendV2($"{EndPoint.AccountsReceivable}/print-resume-send-mail?clientId={_entity.ClientId}&sendMailToClient=false");
            LabelSendMail.IsVisible = true;
            ImageLoadingSendMail.IsVisible = false;
        }
    }
}
