/*
 * A popup that edits the shared bank slip filters in Session.FiltersView: payment status, which
 * date the filter uses, a date range and a free-text filter. Tapping a status row or a date-type
 * label writes to the session at once, while the text and the date range are written only when
 * Filter is tapped. Filter then closes the popup and raises CallbackEventArgsFilterStatusBanckSlip
 * so the caller can reload. Cancel only closes the popup, so status and date-type changes made
 * before it stay in the session.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Financial;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Financial.Report
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopUpFilterStatus : ViewBasePopUp
    {
        #region Eventos
        /// <summary>
        /// Raised after Filter is tapped and the popup has closed, with this popup as sender and
        /// null event args.
        /// </summary>
        public EventHandler CallbackEventArgsFilterStatusBanckSlip;
        #endregion

        #region Propriedades
        /// <summary>
        /// Holds the Value of the last radio button that changed; it is copied into the session
        /// only when a status row is tapped.
        /// </summary>
        private string _dateFilter;
        #endregion
        #region Listas
        ObservableCollection<BankSlipStatusPaymentView> _listStatus;
        #endregion


        public PopUpFilterStatus()
        {
            InitializeComponent();

            // Makes the popup 30 units narrower than the screen in total.
            StacklayoutPopUp.WidthRequest = Session.DataDeviceAndApp.screenWidth - 30;

            // The status rows in display order, each with a circle resource picked for the dark or
            // light theme; Overdue and Cancel share the red one.
            List<BankSlipStatusPaymentView> ListCharacteristics = new List<BankSlipStatusPaymentView>
            {
               new BankSlipStatusPaymentView
               {
                   BankSlipStatusPayment = EBankSlipStatusPayment.Paid,
                   Cicle = Session.ThemeDashboard.IsDark ? "active_dark" :
                     "active_light"
               },
               new BankSlipStatusPaymentView
               {
                   BankSlipStatusPayment = EBankSlipStatusPayment.WaitingPay,
                   Cicle = Session.ThemeDashboard.IsDark ? "orange_dark" :
                     "orange_light"
               },
               new BankSlipStatusPaymentView
               {
                   BankSlipStatusPayment = EBankSlipStatusPayment.Overdue,
                   Cicle = Session.ThemeDashboard.IsDark ? "red_dark" :
                      "red_light"
               },
               new BankSlipStatusPaymentView
               {
                   BankSlipStatusPayment = EBankSlipStatusPayment.Cancel,
                   Cicle = Session.ThemeDashboard.IsDark ? "red_dark" :
                     "red_light"
               },
               new BankSlipStatusPaymentView
               {
                   BankSlipStatusPayment = EBankSlipStatusPayment.All,
                   Cicle = Session.ThemeDashboard.IsDark ? "grey_dark" :
                      "grey_light"
               },
            };

            // Highlights the row matching the status already in the session.
            ListCharacteristics.FirstOrDefault(ew => ew.BankSlipStatusPayment == Session.FiltersView.BankSlipStatusPayment).IsActive = true;

            _listStatus = ListCharacteristics.ToObservableCollection();
            LW.ItemsSource = _listStatus;

            // Only the date parts are shown, so a stored time of day is dropped when Filter saves
            // the pickers back.
            DatePickerStart.Date = Session.FiltersView.StartDate.Date;
            DatePickerEnd.Date = Session.FiltersView.EndDate.Date;

            SetRadionButton();
        }



        #region Metodos
        private void SetRadionButton()
        {
            // Checks the radio button matching the session's date-type key; any other value leaves
            // the buttons unchanged.
            switch (Session.FiltersView.DateBankSlipFilter)
            {
                case "DueDate":
                    RadioButtonDueDate.IsChecked = true;
                    break;
                case "DateSale":
                    RadioButtonDateSale.IsChecked = true;
                    break;
                case "DatePayment":
                    RadioButtonDatePayment.IsChecked = true;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Eventos
        protected async void TapGestureRecognizerCancel_Tapped(object sender, EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
        }


        async void LW_ItemTapped(System.Object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var ItemSelected = e.Item as BankSlipStatusPaymentView;
            Session.FiltersView.BankSlipStatusPayment = ItemSelected.BankSlipStatusPayment;
            Session.FiltersView.DateBankSlipFilter = _dateFilter;
            // Clears every highlight first so that exactly one row, the tapped one, ends up
            // active.
            _listStatus.ForEach(ew => ew.IsActive = false);
            _listStatus.FirstOrDefault(ew => ew.BankSlipStatusPayment == ItemSelected.BankSlipStatusPayment).IsActive = true;
            var lw = (sender as ListView);
            // Clears the native selection so the row does not stay visibly selected and can be
            // tapped again.
            lw.SelectedItem = null;

            // Setting the source to null and back makes the ListView rebuild its cells so the new
            // IsActive flags show.
            LW.ItemsSource = null;
            LW.ItemsSource = _listStatus;
        }

        private void RadioButton_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            var radioBtn = sender as RadioButton;
            // Stores the checked button's Value as text, for example "DueDate" if the XAML uses
            // the same keys.
            _dateFilter = radioBtn.Value.ToString();
        }

        async void TapGestureRecognizerFilter_Tapped(System.Object sender, System.EventArgs e)
        {
            await _animation.AnimateAsync(sender);
            Session.FiltersView.Filter = EntryFilter.Text;
            Session.FiltersView.StartDate = DatePickerStart.Date;
            Session.FiltersView.EndDate = DatePickerEnd.Date;
            // The popup is closed before the callback runs, so listeners act after it is gone.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync(true);
            CallbackEventArgsFilterStatusBanckSlip?.Invoke(this, null);
        }

        /// <summary>
        /// Saves the date type to the session at once and checks the matching radio button; the two
        /// handlers below do the same for their keys.
        /// </summary>
        void TapGestureRecognizerDueDate_Tapped(System.Object sender, System.EventArgs e)
        {
            Session.FiltersView.DateBankSlipFilter = "DueDate";
            SetRadionButton();
        }

        void TapGestureRecognizerDateSale_Tapped(System.Object sender, System.EventArgs e)
        {
            Session.FiltersView.DateBankSlipFilter = "DateSale";
            SetRadionButton();
        }

        void TapGestureRecognizerDatePayment_Tapped(System.Object sender, System.EventArgs e)
        {
            Session.FiltersView.DateBankSlipFilter = "DatePayment";
            SetRadionButton();
        }
        #endregion
    }
}
