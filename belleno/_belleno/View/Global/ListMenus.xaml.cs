/*
 * Shows the session's menu entries of one menu type and opens the screen the user picks. The
 * constructor filters Session.ListMenus down to visible, non-report entries of the given type,
 * sorts them by title, binds them to LW and clears Session.Dashboard.UpdateDashboard. Tapping an
 * entry switches on its numeric Code. It then pushes a modal page or, through Rg.Plugins.Popup, a
 * popup. A few codes first set UpdateDashboard back to true. The back button pops the top modal
 * page when one exists.
 */
using _belleno.Common;

using _belleno.Fonts;

using Rg.Plugins.Popup.Services;

using _belleno.View.Administration;
using _belleno.View.Authentication;
using _belleno.View.Commercial;
using _belleno.View.Financial;
using _belleno.View.Fiscal;
using _belleno.View.Fiscal.Report;

using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListMenus : ViewBase
    {
        /// <summary>
        /// Menu type passed to the constructor; it drives the title, the list filter and the
        /// argument handed to ListReport.
        /// </summary>
        private Enums.ETypeMenu _typeMenu;
        public ListMenus(Enums.ETypeMenu typeMenu)
        {
            InitializeComponent();

            #region Propriedades

            _typeMenu = typeMenu;
            // The title comes from the enum value's description, not from its name.
            LabelTitle.Text = _typeMenu.GetEnumDescription();

            #endregion Propriedades

            #region ListViewItem

            // Entries flagged IsReport are left out, as are hidden ones. The LINQ query is lazy,
            // so it is run against Session.ListMenus when the list view enumerates its items, not
            // here.
            LW.ItemsSource = Session.ListMenus.Where(ew => ew.Visible && ew.TypeMenu == _typeMenu && ew.IsReport == false).OrderBy(c => c.Title);

            #endregion ListViewItem

            // Cleared on every opening. In this page only codes 19, 23, 412 and 411 set it to true
            // again, so it ends up true only if one of those screens was opened from here.
            Session.Dashboard.UpdateDashboard = false;
        }

        #region Eventos

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The selection is cleared right after the item is read so the tapped row does not
            // stay highlighted.
            var i = e.Item as Model.Global.ListMenu;
            (sender as ListView).SelectedItem = null;

            // A code with no matching case falls through the switch and nothing opens.
            switch (i.Code)
            {
                #region Administração

                case 19:

                    // The flag is set before the await, so it is already true while ListClient is
                    // shown.
                    Session.Dashboard.UpdateDashboard = true;

                    await Navigation.PushModalAsync(new ListClient());
                    break;

                case 20:

                    await Navigation.PushModalAsync(new ListBrand());
                    break;

                case 21:

                    await Navigation.PushModalAsync(new ListCategory());
                    break;

                #endregion Administração

                #region Comercial

                case 23:

                    Session.Dashboard.UpdateDashboard = true;

                    await Navigation.PushModalAsync(new ListProduct());
                    break;

                case 24:

                    await Navigation.PushModalAsync(new ListStock());
                    break;

                case 25:

                    await Navigation.PushModalAsync(new ListHistoryCommercial());
                    break;

                case 26:

                    // The only case that passes the current menu type on to the page it opens.
                    await Navigation.PushModalAsync(new ListReport(_typeMenu));
                    break;

                #endregion Comercial

                #region Financeiro

                case 27:

                    await Navigation.PushModalAsync(new ListPaymentCondition());
                    break;

                case 28:

                    await Navigation.PushModalAsync(new ListExpense());
                    break;

                case 281:

                    await Navigation.PushModalAsync(new ListTypeExpense());
                    break;

                case 29:

                    await Navigation.PushModalAsync(new ListHistoryBankSlip());
                    break;

                case 38:

                    await Navigation.PushModalAsync(new ListAccountsReceivable());
                    break;

                case 11:

                    await Navigation.PushModalAsync(new BalanceBankSlip());
                    break;

                case 36:
                    await Navigation.PushModalAsync(new ListBankSlipDefaultInstructions());
                    break;

                case 361:
                    // Popups go through PopupNavigation instead of Navigation, so they are not
                    // added to the modal stack checked by BackList_Clicked; the second argument
                    // turns on the push animation.
                    await PopupNavigation.Instance.PushAsync(new PopUpDetailPaymentNotification(null, true), true);
                    break;

                case 37:
                    await PopupNavigation.Instance.PushAsync(new PopUpDetailBankSlipDefaultInterestFineDiscount(), true);
                    break;

                case 30:
                    await Navigation.PushModalAsync(new ListKeyPIX());
                    break;

                case 31:
                    await Navigation.PushModalAsync(new ListAccountBankOwnerBankSlip());
                    break;

                #endregion Financeiro

                #region Fiscal

                case 42:

                    await Navigation.PushModalAsync(new ListHistoryFiscalInvoice());
                    break;

                case 43:

                    await Navigation.PushModalAsync(new ListHistoryNFSe());
                    break;

                case 35:
                    await Navigation.PushModalAsync(new ListTribute());
                    break;

                case 351:
                    // Codes 351 and 352 open the same popup and differ only in the boolean passed
                    // to its constructor.
                    await PopupNavigation.Instance.PushAsync(new PopUpSequenceNumberFiscal(true), true);
                    break;

                case 352:
                    await PopupNavigation.Instance.PushAsync(new PopUpSequenceNumberFiscal(false), true);
                    break;

                case 17:
                    await PopupNavigation.Instance.PushAsync(new PopupFiscalInvoiceSendAccountant(), true);
                    break;

                case 41:
                    await PopupNavigation.Instance.PushAsync(new PopUpDetailMyAccountant(), true);
                    break;

                #endregion Fiscal

                #region Aplicativo

                case 412:

                    // Set before the push, like codes 19 and 23.
                    Session.Dashboard.UpdateDashboard = true;

                    await Navigation.PushModalAsync(new ListSale());
                    break;

                case 411:

                    Session.Dashboard.UpdateDashboard = true;

                    await PopupNavigation.Instance.PushAsync(new PopUpDetailMyCompany(), true);
                    break;

                case 410:
                    await PopupNavigation.Instance.PushAsync(new PopUpAbout(), true);

                    break;

                #endregion Aplicativo

                // Code 71 sits outside the regions but is dispatched the same way as the others.
                case 71:
                    await Navigation.PushModalAsync(new ListSalesman());
                    break;
            }
        }

        private async void BackList_Clicked(object sender, EventArgs e)
        {
            // Pops only when a modal page is on the stack, so the button does nothing if no modal
            // page is open.
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }

        #endregion Eventos
    }
}
