/*
 * Shows a list of report menu entries taken from the session's menus, filtered by menu type and a
 * company setting, and opens the matching report page when an entry is tapped. The constructor
 * sets the title and the list source, and the tap handler maps the entry's Code to a page pushed
 * modally or to a popup. Some entries first write filter values into Session.FiltersView, which is
 * shared session state, before their page is built.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Model.Global;
using System.Linq;
using _belleno.View.Commercial.Report;
using _belleno.View.Financial.Report;
using _belleno.View.Fiscal.Report;
using Rg.Plugins.Popup.Services;
using _belleno.View.Global;
using _belleno.View.Financial;

namespace _belleno.View.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListReport : ViewBase
    {
        /// <summary>
        /// The typeMenu value sets the title, and it chooses which menus are listed unless the
        /// company uses loose bank slips.
        /// </summary>
        public ListReport(ETypeMenu typeMenu)
        {
            InitializeComponent();

            // The enum's description is lowercased and appended after a fixed prefix to form the
            // heading.
            LabelTitle.Text = "Relatórios " + typeMenu.GetEnumDescription().ToLower();

            // With LooseBankSlip set, typeMenu is ignored and only visible BankSlipLoose reports
            // are listed. Otherwise Geral lists every visible report except BankSlipLoose ones,
            // and any other type lists only reports of that exact type. Both lists are sorted by
            // Order.
            if (Session.Company.LooseBankSlip)
                LW.ItemsSource = Session.ListMenus.Where(ew => ew.Visible && ew.IsReport && ew.TypeMenu == ETypeMenu.BankSlipLoose)
                            .OrderBy(ew => ew.Order);
            else
                LW.ItemsSource = Session.ListMenus.Where(ew => ew.Visible && ew.IsReport && (typeMenu == ETypeMenu.Geral ? ew.TypeMenu != ETypeMenu.BankSlipLoose : ew.TypeMenu == typeMenu))
                            .OrderBy(ew => ew.Order);
        }

        private async void LW_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Clearing SelectedItem removes the row highlight, so no row stays selected on the
            // list after the report page is opened.
            var item = (e.Item as ListMenu);
            (sender as ListView).SelectedItem = null;
           
            // Codes with no case, and cases 8 and 10, open nothing. The leading zeros are decimal
            // in C#, so 091 is 91 and 060 is 60, and the case order has no effect on matching.
            switch (item.Code)
            {
                case 000:
                    /* CLIENTES */
                    await Navigation.PushModalAsync(new ReportClients(item.Title));
                    break;

                case 001:
                    await Navigation.PushModalAsync(new ReportTopClients());
                    break;

                case 002:
                    await Navigation.PushModalAsync(new ReportClientsNotSale());
                    break;

                case 003:
                    /* PRODUTOS */
                    await Navigation.PushModalAsync(new ReportStock());
                    break;

                case 004:
                    await Navigation.PushModalAsync(new ReportProducts());
                    break;

                case 005:
                    // Cases 5 and 6 open the same page and differ only by its boolean argument.
                    await Navigation.PushModalAsync(new ReportTopProducts(true));
                    break;

                case 006:
                    await Navigation.PushModalAsync(new ReportTopProducts(false));
                    break;

                case 007:
                    await Navigation.PushModalAsync(new ReportProductsNotSale());
                    break;

                case 008:
                    /* VENDAS */
                    break;

                case 009:
                    // Unlike most cases, this title is fixed and does not come from the menu item.
                    await Navigation.PushModalAsync(new ReportInvoice(false, true, "Faturamento"));
                    break;

                case 010:
                    break;

                case 091:
                    await Navigation.PushModalAsync(new ReportCommission());
                    break;

                case 060:
                    // Same page as case 9, with both flags reversed and the menu item's title.
                    await Navigation.PushModalAsync(new ReportInvoice(true, false, item.Title));
                    break;

                case 011:
                    /* FINANCEIRO */
                    await Navigation.PushModalAsync(new BalanceBankSlip());
                    break;

                case 012:
                    // Cases 12 and 13 differ only in which of the two leading flags is true.
                    await Navigation.PushModalAsync(new ReportBankSlip(false, true, item.Title));
                    break;

                case 013:
                    await Navigation.PushModalAsync(new ReportBankSlip(true, false, item.Title));
                    break;
                    
                case 014:
                    await Navigation.PushModalAsync(new ReportExpense());
                    break;

                case 015:
                    await Navigation.PushModalAsync(new ReportProfitMargin());
                    break;

                case 016:
                    /* FISCAL */
                    await Navigation.PushModalAsync(new ReportFiscalInvoice());
                    break;

                case 017:
                    // Shown through the popup plugin's navigation stack, animated, rather than as
                    // a modal page.
                    await PopupNavigation.Instance.PushAsync(new PopupFiscalInvoiceSendAccountant(), true);
                    break;

                case 018:
                    /* TRANSPORTADORAS */
                    await Navigation.PushModalAsync(new ReportFreight());
                    break;

                case 019:
                    /* GERAIS */
                    Session.FiltersView.Filter = "?birthDate=true";
                    await Navigation.PushModalAsync(new ReportClients(item.Title, true));
                    break;

                case 020:
                    /* Faturas a vencer */
                    Session.FiltersView.StartDate = DateTime.MinValue;
                    Session.FiltersView.EndDate = DateTime.MaxValue;
                    Session.FiltersView.BankSlipStatusPayment = EBankSlipStatusPayment.WaitingPay;
                    await Navigation.PushModalAsync(new ReportBankSlip(false, false, item.Title));
                    break;

                case 021:
                    /* Faturas vencidas */
                    Session.FiltersView.StartDate = DateTime.MinValue;
                    Session.FiltersView.EndDate = DateTime.MaxValue;
                    // Same full date range as case 20, with the overdue status.
                    Session.FiltersView.BankSlipStatusPayment = EBankSlipStatusPayment.Overdue;
                    await Navigation.PushModalAsync(new ReportBankSlip(false, false, item.Title));
                    break;

                case 022:
                    /* Faturas pagas */
                    Session.FiltersView.StartDate = DateTime.MinValue;
                    Session.FiltersView.EndDate = DateTime.MaxValue;
                    // Same full date range, with the manually paid status.
                    Session.FiltersView.BankSlipStatusPayment = EBankSlipStatusPayment.ManualPaid;
                    await Navigation.PushModalAsync(new ReportBankSlip(false, false, item.Title));
                    break;
            }
        }
    }
}
