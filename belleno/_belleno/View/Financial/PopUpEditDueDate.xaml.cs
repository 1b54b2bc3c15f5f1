/*
 * Builds the current sale's installment schedule when the popup opens, and lets the user change
 * due dates before confirming or discarding the changes. The constructor clears and regenerates
 * the receivable rows on the shared session sale. The rows come either from a list of day offsets
 * or as one row per month, and each gets an equal share of the outstanding balance. Tapping a row
 * stores it in a field and opens a second popup, whose callback writes the chosen date and value
 * back onto that same row. Save sets a session flag and closes, while Cancel restores the
 * backed-up dates of rows marked as altered.
 */
using _belleno.Common;
using _belleno.CustomRenderers;
using _belleno.Model.Financial;
using _belleno.View.Commercial;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpEditDueDate : ViewBasePopUp
    {
        /// <summary>
        /// Row currently being edited, set by the edit tap. It is null until a row has been tapped,
        /// and the date picker handler and the callback both assume it is set.
        /// </summary>
        private AccountsReceivableRelease _accountsReceivableRelease;

        public PopUpEditDueDate()
        {
            InitializeComponent();

            // Rows are rebuilt from scratch every time this popup is constructed, so dates edited
            // in an earlier opening are not kept.
            Session.SaleCurrent.AccountsReceivableRelease.Clear();

            var diffDays = new List<int>();
            var flgDays = false;
            int Installments = 1;

            if (Session.SaleCurrent.SalePaymentCondition.Any())
            {
                if (Session.SaleCurrent.PaymentCondition.TypePaymentCondition == Enums.ETypePaymentCondition.IntervalDays)
                {
                    // Separators are normalized to commas, so "30.60.90" and "30,60,90" both split
                    // into offsets 30, 60 and 90, giving three installments.
                    Session.SaleCurrent.PaymentCondition.IntervalDays = Session.SaleCurrent.PaymentCondition.IntervalDays.Replace('.', ',');
                    diffDays = Session.SaleCurrent.PaymentCondition.IntervalDays.SplitToIntList(',');
                    Installments = diffDays.Count();
                    flgDays = true;
                }
                else
                {
                    // For other condition types the field holds the installment count itself, so
                    // "3" gives three monthly installments.
                    Installments = Session.SaleCurrent.PaymentCondition.IntervalDays.ToInt();
                }

                // The loop is 1-based to match InstallmentsNumber, so day offsets are read at i -
                // 1.
                for (int i = 1; i <= Installments; i++)
                {
                    // Both branches count from the sale's creation date: by the listed day offset,
                    // or by i months for installment i.
                    var dueDateCalc = flgDays ? Session.SaleCurrent.CreatedAt.AddDays(diffDays[i - 1]) : Session.SaleCurrent.CreatedAt.AddMonths(i);
                    // The balance left after the input value is split evenly, so a total of 300
                    // with 60 paid over 3 installments gives 80 per row.
                    var ValueBalance = (Session.SaleCurrent.ValueFinalSaleWithDiscountAndOthersValues - Session.SaleCurrent.InputValue) / Installments;

                    Session.SaleCurrent.AccountsReceivableRelease.Add(new AccountsReceivableRelease
                    {
                        InstallmentsNumber = i,
                        DateScheduled = dueDateCalc,
                        Value = ValueBalance,
                        SaleId = Session.SaleCurrent.SaleId,
                    });
                }
            }

            // The list shows rows sorted by due date, while the stored collection stays in
            // installment order.
            LW.ItemsSource = Session.SaleCurrent.AccountsReceivableRelease.OrderBy(ew => ew.DateScheduled);

            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;

            // Keeps the picker from offering dates before today.
            DatePickerDueDate.MinimumDate = DateTime.Now;

            // The outstanding total is formatted for display, because the page binds to the sale
            // itself.
            Session.SaleCurrent.ValueFinalProductAddDetail = (Session.SaleCurrent.ValueFinalSaleWithDiscountAndOthersValues - Session.SaleCurrent.InputValue).FormatBRLSign();

            BindingContext = Session.SaleCurrent;
        }

        void LW_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        private void DatePickerDueDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Unlike the edit tap, this handler records the backup on every selection, so Cancel
            // restores the date held just before the latest pick.
            _accountsReceivableRelease.DateScheduledBackup = _accountsReceivableRelease.DateScheduled;
            _accountsReceivableRelease.DateScheduled = e.NewDate;
            _accountsReceivableRelease.DateScheduledAlter = true;
        }

        private async void TapGestureRecognizerSave_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Save leaves the edited rows as they are and only raises the session flag before
            // closing.
            Session.BankSlipDueDateChange = true;

            Back();
        }

        private async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // Only rows flagged as altered are reverted, and only their dates; values written by
            // the callback stay as they are.
            foreach (var ew in Session.SaleCurrent.AccountsReceivableRelease.Where(ew => ew.DateScheduledAlter))
            {
                ew.DateScheduled = ew.DateScheduledBackup.Value;
                ew.DateScheduledAlter = false;
            }

            Back();
        }
        private async void TapGestureRecognizerEditRelease_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);

            // The tapped label's binding context is the row of its list item.
            var sourceObject = (sender as Label).BindingContext;

            _accountsReceivableRelease = sourceObject as AccountsReceivableRelease;

            // The edit popup's date picker writes straight onto this row, so the date is backed up
            // before it opens, and only on the row's first edit, so that Cancel can restore it.
            if (!_accountsReceivableRelease.DateScheduledAlter)
                _accountsReceivableRelease.DateScheduledBackup = _accountsReceivableRelease.DateScheduled;

            var PopUpDueDate = new PopUpAccountsReceivableReleaseDateBalancePending(_accountsReceivableRelease, true);

            PopUpDueDate.CallbackEventHandlerAccountsReceivableReleaseDateBalancePending += CallbackEventHandlerAccountsReceivableReleaseDateBalancePending;

            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(PopUpDueDate);
        }
        private void CallbackEventHandlerAccountsReceivableReleaseDateBalancePending(object sender, AccountsReceivableRelease e)
        {
            // Copies the date and value returned by the second popup onto the stored row. It then
            // flags the row so Cancel will revert its date.
            _accountsReceivableRelease.DateScheduled = e.DateScheduled;
            _accountsReceivableRelease.Value = e.Value;
            _accountsReceivableRelease.DateScheduledAlter = true;
        }
    }
}
