/*
 * Builds a filter popup whose visible sections depend on the ETypeFilter passed in, editing the
 * shared Session.FiltersView object in place. The constructor shows the sections for that filter
 * type, binds the popup to Session.FiltersView and fills the selection labels from it. Each select
 * handler pushes a child picker popup, and its callback writes the choice back to both the label
 * and Session.FiltersView. Applying copies the entry and date pickers into the session filter,
 * marks it filtered, raises CallbackEventArgsFilterGlobal and closes. Clearing replaces the
 * session filter with a fresh instance.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Model.Commercial;
using _belleno.Model.Financial;
using _belleno.Model.Global;
using _belleno.Common;
using static _belleno.Common.Enums;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpFilter : ViewBasePopUp
    {
        /// <summary>
        /// Raised with null event args after filters are applied or cleared, so subscribers must
        /// re-read Session.FiltersView to get the new criteria.
        /// </summary>
        public EventHandler CallbackEventArgsFilterGlobal;

        public PopUpFilter(ETypeFilter typeFilter)
        {
            InitializeComponent();

            // Must run after InitializeComponent, because it toggles named layouts that only exist
            // once the XAML is loaded.
            ShowFilters(typeFilter);

            // Sizes the popup to the device width minus a 30-unit margin, e.g. a 400-wide screen
            // gives a 370-wide layout.
            StacklayoutPopUp.WidthRequest = (Session.DataDeviceAndApp.screenWidth - 30);
            // Binding to the session object means bound controls edit the shared filter directly,
            // not a copy.
            BindingContext = Session.FiltersView;
            // Each label shows the stored name only when its id is set; a null id means no
            // restriction, so the default text is shown instead.
            LabelSelectClient.Text = Session.FiltersView.ClientId != null ? Session.FiltersView.ClientName : "Todos";
            LabelSelectSalesman.Text = Session.FiltersView.ApplicationUserId != null ? Session.FiltersView.SalesmanName : "Atendido por todos";
            LabelSelectFormPayment.Text = Session.FiltersView.FormPaymentId != null ? Session.FiltersView.FormPayment : "Todas as formas";
            LabelSelectBankSlipPaymentStatus.Text = Session.FiltersView.BankSlipStatusPayment.GetEnumDescription();
        }

        private void ShowFilters(ETypeFilter typeFilter)
        {
            // Filter types without a case here leave every section at its XAML default visibility;
            // NFSe reuses the fiscal invoice section.
            switch (typeFilter)
            {
                case ETypeFilter.Sale:
                    StackLayoutTypeSale.IsVisible = true;
                    break;
                case ETypeFilter.FiscalInvoice:
                    StackLayoutFiscalInvoice.IsVisible = true;
                    break;
                case ETypeFilter.BanckSlip:
                    StackLayoutBankSlip.IsVisible = true;
                    break;
                case ETypeFilter.ReportInvoice:
                    ConfigureReportInvoiceFilters();
                    break;
                case ETypeFilter.NFSe:
                    StackLayoutFiscalInvoice.IsVisible = true;
                    break;
                case ETypeFilter.Scheduled:
                    ConfigureRScheduledFilters();
                    break;
                case ETypeFilter.AccountReceivable:
                    ConfigureAccountReceivableFilters();
                    break;
                case ETypeFilter.Client:
                    ConfigureClientFilters();
                    break;
            }

            // Admins get the salesman filter for every filter type, on top of whatever the switch
            // enabled.
            if (Session.ApplicationUser.IsAdmin)
            {
                StackLayoutReporInvoiceSalesman.IsVisible = true;
            }
        }

        private void ConfigureRScheduledFilters()
        {
            // Schedules hide the client section and relabel the date filter, so the period applies
            // to the scheduling date.
            StackLayoutClient.IsVisible = false;
            LabelDateFilter.Text = "Filtrado pela data de agendamento";
        }

        private void ConfigureClientFilters()
        {
            StackLayoutClient.IsVisible = true;
            // Client filtering has no date range, so both the period controls and the date label
            // are hidden.
            StacklayoutFilterPeriod.IsVisible = false;
            LabelDateFilter.IsVisible = false;
        }

        private void ConfigureAccountReceivableFilters()
        {
            StackLayoutAccountReceivable.IsVisible = true;
            LabelSelectTypeReceivable.Text = Session.FiltersView.TypeReceivable.GetEnumDescription();
            LabelSelectTypeReceivable.TextColor = ColorsApp.LabelDefault;
            // Only the Paid receivable type filters by receipt date; every other value filters by
            // scheduling date.
            LabelDateFilter.Text = Session.FiltersView.TypeReceivable == ETypeReceivable.Paid ? "Filtrado pela data de recebimento" : "Filtrado pela data de agendamento";
        }

        private void ConfigureReportInvoiceFilters()
        {
            // Forces a bounded date range for report invoices and seeds the pickers from the
            // stored dates, so the report never starts in all-period mode.
            Session.FiltersView.FilterAllPeriod = false;
            DatePickerStart.Date = Session.FiltersView.StartDate;
            DatePickerEnd.Date = Session.FiltersView.EndDate;

            StackLayoutReporInvoiceFormPayment.IsVisible = true;
            StackLayoutTypeSale.IsVisible = true;
        }

        /// <summary>
        /// Closes without touching Session.FiltersView, so changes already written by the picker
        /// callbacks stay in place.
        /// </summary>
        protected async void TapGestureRecognizerCancel_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync();
        }

        private async void TapGestureRecognizerFilter_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            Session.FiltersView.Filter = EntryFilter.Text;
            // The picker dates overwrite whatever CheckBox_CheckedChanged stored, so the values on
            // screen at apply time are what get saved.
            Session.FiltersView.StartDate = DatePickerStart.Date;
            Session.FiltersView.EndDate = DatePickerEnd.Date;
            Session.FiltersView.FiscalInvoiceOnlyAuthorized = CheckBoxFiscalInvoiceAuthorized.IsChecked;
            Session.FiltersView.Filtered = true;

            // Raised before the popup is popped, so subscribers reload while this popup is still
            // on the stack.
            CallbackEventArgsFilterGlobal?.Invoke(this, null);

            await PopupNavigation.Instance.PopAsync();
        }

        private async void TapGestureRecognizerClearFilter_Tapped(object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Replaces the shared filter object rather than resetting its fields; this popup's
            // BindingContext still points at the old instance, but the popup is closed right
            // after.
            Session.FiltersView = new FiltersView();
            await PopupNavigation.Instance.PopAsync();
            // Unlike applying, the callback runs only after the popup has been popped.
            CallbackEventArgsFilterGlobal?.Invoke(this, null);
        }

        /// <summary>
        /// Toggling all-period resets the stored range from today through GetFirstDayMonth and
        /// GetLastDayMonth before saving the checkbox state.
        /// </summary>
        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            Session.FiltersView.StartDate = DateTime.Today.GetFirstDayMonth();
            Session.FiltersView.EndDate = DateTime.Today.GetLastDayMonth();
            Session.FiltersView.FilterAllPeriod = e.Value;
        }

        private async void TapGestureRecognizerSelectClient_Tapped(object sender, System.EventArgs e)
        {

            // The second argument tells the client picker whether a client is currently selected.
            PopUpSelectClient popUp = new PopUpSelectClient(false, Session.FiltersView.ClientId.HasValue, "Selecione o cliente");
            popUp.CallbackEventHandlerPopUpSelectClient += CallbackEventHandlerPopUpSelectClient;
            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventHandlerPopUpSelectClient(object sender, Client e)
        {
            // A null client means the selection was cleared, so both id and name are reset and the
            // label returns to its default text.
            if (e == null)
            {
                LabelSelectClient.Text = "Todos";
                LabelSelectClient.TextColor = ColorsApp.LabelDefault;

                Session.FiltersView.ClientId = null;
                Session.FiltersView.ClientName = null;
                return;
            }

            LabelSelectClient.Text = $"{e.NameDetail} - {e.AddressShort}";
            LabelSelectClient.TextColor = ColorsApp.LabelDefault;

            Session.FiltersView.ClientId = e.ClientId;
            // Stores the same composed text as the label, so reopening the popup restores it
            // unchanged.
            Session.FiltersView.ClientName = $"{e.NameDetail} - {e.AddressShort}";
        }

        private async void TapGestureRecognizerSelectTypeReceivable_Tapped(object sender, System.EventArgs e)
        {
            PopUpSelectTypeReceivable popUp = new PopUpSelectTypeReceivable(Session.FiltersView.TypeReceivable);
            popUp.CallbackEventHandlerSelectedTypeReceivable += CallbackEventHandlerSelectedTypeReceivable;
            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventHandlerSelectedTypeReceivable(object sender, TypeReceivableView e)
        {
            LabelSelectTypeReceivable.Text = e.TypeReceivableDescription;
            LabelSelectTypeReceivable.TextColor = ColorsApp.LabelDefault;

            // The chosen type supplies its own date-label text, keeping the label consistent with
            // the receivable type.
            LabelDateFilter.Text = e.TypeReceivableDescriptionLabel;

            Session.FiltersView.TypeReceivable = e.TypeReceivable;
        }

        private async void TapGestureRecognizerSelectSalesman_Tapped(object sender, System.EventArgs e)
        {
            PopUpSelectSalesman popUp = new PopUpSelectSalesman(true, false);
            popUp.CallbackEventSalesmanSelected += CallbackEventSalesmanSelected;
            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventSalesmanSelected(object sender, Salesman e)
        {
            LabelSelectSalesman.Text = e.SalesmanName;
            LabelSelectSalesman.TextColor = ColorsApp.LabelDefault;

            // Entries that are not real salesmen clear the id, removing the restriction, while
            // their name is still stored so the label can be restored on reopen.
            Session.FiltersView.ApplicationUserId = e.IsSalesman ? e.ApplicationUserId : (Guid?)null;
            Session.FiltersView.SalesmanName = e.SalesmanName;
        }

        private async void TapGestureRecognizerSelectFormPayment_Tapped(object sender, System.EventArgs e)
        {
            PopUpSelectFormPayment popUp = new PopUpSelectFormPayment(true);
            popUp.CallbackEventHandlerSelectedFormaPayment += CallbackEventHandlerSelectedFormaPayment;
            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventHandlerSelectedFormaPayment(object sender, FormPayment e)
        {
            LabelSelectFormPayment.Text = e.Name;
            LabelSelectTypeReceivable.TextColor = ColorsApp.LabelDefault;

            // Same pattern as the salesman callback: a non-payment entry clears the id but keeps
            // its name for display.
            Session.FiltersView.FormPaymentId = e.IsFormPayment ? e.FormPaymentId : (Guid?)null;
            Session.FiltersView.FormPayment = e.Name;
        }

        private async void TapGestureRecognizerSelectBankSlipPaymentStatus_Tapped(object sender, System.EventArgs e)
        {
            PopUpSelectBankSlipStatusPayment popUp = new PopUpSelectBankSlipStatusPayment(Session.FiltersView.BankSlipStatusPayment);
            popUp.CallbackEventHandlerSelectBankSlipStatusPayment += CallbackEventHandlerSelectBankSlipStatusPayment;
            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventHandlerSelectBankSlipStatusPayment(object sender, BankSlipStatusPaymentView e)
        {
            LabelSelectBankSlipPaymentStatus.Text = e.BankSlipStatusPaymentDescription;
            LabelSelectTypeReceivable.TextColor = ColorsApp.LabelDefault;

            // Only the enum value is stored; the constructor rebuilds the label from it through
            // GetEnumDescription.
            Session.FiltersView.BankSlipStatusPayment = e.BankSlipStatusPayment;
        }

        private async void TapGestureRecognizerSelectTypeSale_Tapped(object sender, System.EventArgs e)
        {
            PopUpSelectTypeSale popUp = new PopUpSelectTypeSale(true);
            popUp.CallbackEventHandlerSelectedTypeSale += CallbackEventHandlerSelectedTypeSale;
            await PopupNavigation.Instance.PushAsync(popUp);
        }

        private void CallbackEventHandlerSelectedTypeSale(object sender, TypeSale e)
        {
            LabelSelectTypeSale.Text = e.Name;
            LabelSelectTypeSale.TextColor = ColorsApp.LabelDefault;

            // Only the id is kept in the session filter, and an unselected entry clears it,
            // removing the sale-type restriction.
            Session.FiltersView.TypeSaleId = e.IsSelected ? e.TypeSaleId : (Guid?)null;
        }
    }
}
