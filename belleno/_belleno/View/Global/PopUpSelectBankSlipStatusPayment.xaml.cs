/*
 * Shows a popup listing six bank slip payment statuses, with the status passed in marked as
 * current. Tapping a row closes the popup and then hands the chosen option to whoever subscribed
 * to the public callback. Tapping cancel plays an animation and closes the popup without raising
 * the callback.
 */
using System;
using System.Collections.Generic;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Financial;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpSelectBankSlipStatusPayment : ViewBasePopUp
    {
        /// <summary>
        /// Status given at construction; Load compares every option against it to set IsCurrent.
        /// </summary>
        private EBankSlipStatusPayment _bankSlipStatusPayment;

        /// <summary>
        /// Subscribers assign this field. It is raised only from a row tap, never on cancel.
        /// </summary>
        public EventHandler<BankSlipStatusPaymentView> CallbackEventHandlerSelectBankSlipStatusPayment;

        public PopUpSelectBankSlipStatusPayment(EBankSlipStatusPayment bankSlipStatusPayment)
        {
            // Must precede Load, because the LW list view it fills is created here.
            InitializeComponent();
            _bankSlipStatusPayment = bankSlipStatusPayment;
            Load();
        }

        public void Load()
        {
            // Fixed order of options. At most one entry gets IsCurrent true. For example, passing
            // Overdue marks only the third entry. A value outside these six marks none.
            var list = new List<BankSlipStatusPaymentView>
            {
                new BankSlipStatusPaymentView
                {
                    BankSlipStatusPayment = EBankSlipStatusPayment.Paid,
                    BankSlipStatusPaymentDescription = EBankSlipStatusPayment.Paid.GetEnumDescription(),
                    IsCurrent = _bankSlipStatusPayment == EBankSlipStatusPayment.Paid
                },
                new BankSlipStatusPaymentView
                {
                    BankSlipStatusPayment = EBankSlipStatusPayment.WaitingPay,
                    BankSlipStatusPaymentDescription = EBankSlipStatusPayment.WaitingPay.GetEnumDescription(),
                    IsCurrent = _bankSlipStatusPayment == EBankSlipStatusPayment.WaitingPay
                },
                new BankSlipStatusPaymentView
                {
                    BankSlipStatusPayment = EBankSlipStatusPayment.Overdue,
                    BankSlipStatusPaymentDescription = EBankSlipStatusPayment.Overdue.GetEnumDescription(),
                    IsCurrent = _bankSlipStatusPayment == EBankSlipStatusPayment.Overdue
                },
                new BankSlipStatusPaymentView
                {
                    BankSlipStatusPayment = EBankSlipStatusPayment.Cancel,
                    BankSlipStatusPaymentDescription = EBankSlipStatusPayment.Cancel.GetEnumDescription(),
                    IsCurrent = _bankSlipStatusPayment == EBankSlipStatusPayment.Cancel
                },
                new BankSlipStatusPaymentView
                {
                    BankSlipStatusPayment = EBankSlipStatusPayment.ManualPaid,
                    BankSlipStatusPaymentDescription = EBankSlipStatusPayment.ManualPaid.GetEnumDescription(),
                    IsCurrent = _bankSlipStatusPayment == EBankSlipStatusPayment.ManualPaid
                },
                new BankSlipStatusPaymentView
                {
                    BankSlipStatusPayment = EBankSlipStatusPayment.All,
                    BankSlipStatusPaymentDescription = EBankSlipStatusPayment.All.GetEnumDescription(),
                    IsCurrent = _bankSlipStatusPayment == EBankSlipStatusPayment.All
                }
            };
            // Replaces any previous list, so calling Load again rebuilds the options from the
            // stored status.
            LW.ItemsSource = list;
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The as-cast yields null for an item of another type, and that null is passed on to
            // the callback.
            var selected = e.Item as BankSlipStatusPaymentView;
            (sender as ListView).SelectedItem = null;
            await PopupNavigation.Instance.PopAsync();
            // Invoked only after PopAsync completes, so handlers run once the popup is off the
            // stack.
            CallbackEventHandlerSelectBankSlipStatusPayment?.Invoke(this, selected);
        }

        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            // The animation is awaited first, so the popup closes only after it finishes.
            await _animation.AnimateAsync(sender);
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
