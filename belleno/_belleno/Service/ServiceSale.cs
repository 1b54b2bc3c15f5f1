/*
 * Records or reverses a sale's effect on locally kept totals, always reading the sale held in
 * Session.SaleCurrent. Cancel removes the sale, undoes its share of the dashboard counters and the
 * stock, and then clears the session sale, so it must run after anything else that still needs
 * that sale. UpdateInvoiceOffline adds a sale's discounted total to the stored weekly summary row,
 * or removes it. It changes the column for today's weekday and the day, week and month totals.
 */
using _belleno.Common;
using static _belleno.Common.Enums;
using System;
using System.Threading.Tasks;

namespace _belleno.Service
{
    public class ServiceSale
    {
        /// <summary>
        /// Expects Session.SaleCurrent to hold the sale being cancelled, because its discounted
        /// total and item backup drive every adjustment below. The method contains no await, so all
        /// of its work is done before the returned Task is handed back.
        /// </summary>
        public async Task Cancel(Guid saleId)
        {
            Repository.RepositorySale repositorySale = new Repository.RepositorySale();
            Repository.RepositoryProduct repositoryProduct = new Repository.RepositoryProduct();

            repositorySale.DeleteBySaleId(saleId, false);

            // The sale count is read again from storage after the delete instead of being
            // decremented, so it matches whatever the delete left.
            Session.Dashboard.QuantitySales = repositorySale.GetCount();

            // The month, week and day invoice totals each drop by the sale's discounted value. For
            // example, a sale of 120 against a day total of 500 leaves 380.
            Session.Dashboard.ValueInvoiceMonth -= Session.SaleCurrent.ValueFinalSaleWithDiscount;
            Session.Dashboard.ValueInvoiceWeek -= Session.SaleCurrent.ValueFinalSaleWithDiscount;
            Session.Dashboard.ValueInvoiceDay -= Session.SaleCurrent.ValueFinalSaleWithDiscount;

            // Only a sale that had a bank slip generated counted toward the monthly bank-slip
            // total, so only such a sale is taken back out of it.
            if (Session.SaleCurrent.BankSlipGenerated)
            {
                Session.Dashboard.ValueBankSlipMonth -= Session.SaleCurrent.ValueFinalSaleWithDiscount;
            }

            // Item quantities from SaleItemBackup are handed back to stock, and the stock count is
            // then read again the same way as the sale count.
            repositoryProduct.UpdateStockSale(Session.SaleCurrent.SaleItemBackup, true);
            Session.Dashboard.QuantityStock = repositoryProduct.GetCountStock();

            // Cleared last because every step above reads this sale.
            Session.SaleCurrent = null;
        }

        /// <summary>
        /// isNew chooses the sign: true adds the sale's discounted value and false subtracts it.
        /// Calling with false on the same day therefore undoes an earlier call with true.
        /// </summary>
        public void UpdateInvoiceOffline(bool isNew)
        {
            Repository.Repository<Model.Global.Resume.DashboardViewOnlineView> repositorySale = new Repository.Repository<Model.Global.Resume.DashboardViewOnlineView>();
            var resumeSale = repositorySale.GetFirst();

            // Only the column for today's weekday changes, taken from the device's local date. For
            // example, on a Tuesday with InvoiceCurrentTuesday at 300 and a sale of 50, true gives
            // 350 and false gives 250.
            switch (DateTime.Today.DayOfWeek)
            {
                case DayOfWeek.Friday:
                    // The inner assignment in each arm and the outer assignment store the same
                    // value, so the field ends as the old value plus or minus the sale's
                    // discounted total.
                    resumeSale.InvoiceCurrentFriday = !isNew ? resumeSale.InvoiceCurrentFriday = resumeSale.InvoiceCurrentFriday - Session.SaleCurrent.ValueFinalSaleWithDiscount : resumeSale.InvoiceCurrentFriday = resumeSale.InvoiceCurrentFriday + Session.SaleCurrent.ValueFinalSaleWithDiscount;    
                    break;
                case DayOfWeek.Monday:
                    resumeSale.InvoiceCurrentMonday = !isNew ? resumeSale.InvoiceCurrentMonday = resumeSale.InvoiceCurrentMonday - Session.SaleCurrent.ValueFinalSaleWithDiscount : resumeSale.InvoiceCurrentMonday = resumeSale.InvoiceCurrentMonday + Session.SaleCurrent.ValueFinalSaleWithDiscount; 
                    break;
                case DayOfWeek.Saturday:
                    resumeSale.InvoiceCurrentSaturday = !isNew ? resumeSale.InvoiceCurrentSaturday = resumeSale.InvoiceCurrentSaturday - Session.SaleCurrent.ValueFinalSaleWithDiscount : resumeSale.InvoiceCurrentSaturday = resumeSale.InvoiceCurrentSaturday + Session.SaleCurrent.ValueFinalSaleWithDiscount; 
                    break;
                case DayOfWeek.Sunday:
                    resumeSale.InvoiceCurrentSunday = !isNew ? resumeSale.InvoiceCurrentSunday = resumeSale.InvoiceCurrentSunday - Session.SaleCurrent.ValueFinalSaleWithDiscount : resumeSale.InvoiceCurrentSunday = resumeSale.InvoiceCurrentSunday + Session.SaleCurrent.ValueFinalSaleWithDiscount; 
                    break;
                case DayOfWeek.Thursday:
                    resumeSale.InvoiceCurrentThursday = !isNew ? resumeSale.InvoiceCurrentThursday = resumeSale.InvoiceCurrentThursday - Session.SaleCurrent.ValueFinalSaleWithDiscount : resumeSale.InvoiceCurrentThursday = resumeSale.InvoiceCurrentThursday + Session.SaleCurrent.ValueFinalSaleWithDiscount; 
                    break;
                case DayOfWeek.Tuesday:
                    resumeSale.InvoiceCurrentTuesday = !isNew ? resumeSale.InvoiceCurrentTuesday = resumeSale.InvoiceCurrentTuesday - Session.SaleCurrent.ValueFinalSaleWithDiscount : resumeSale.InvoiceCurrentTuesday = resumeSale.InvoiceCurrentTuesday + Session.SaleCurrent.ValueFinalSaleWithDiscount; 
                    break;
                case DayOfWeek.Wednesday:
                    resumeSale.InvoiceCurrentWednesday = !isNew ? resumeSale.InvoiceCurrentWednesday = resumeSale.InvoiceCurrentWednesday - Session.SaleCurrent.ValueFinalSaleWithDiscount : resumeSale.InvoiceCurrentWednesday = resumeSale.InvoiceCurrentWednesday + Session.SaleCurrent.ValueFinalSaleWithDiscount; 
                    break;
            }

            // The day, week and month totals move by the same amount whatever the weekday.
            resumeSale.InvoiceCurrentDay = !isNew ? resumeSale.InvoiceCurrentDay = resumeSale.InvoiceCurrentDay - Session.SaleCurrent.ValueFinalSaleWithDiscount : resumeSale.InvoiceCurrentDay = resumeSale.InvoiceCurrentDay + Session.SaleCurrent.ValueFinalSaleWithDiscount;
            resumeSale.InvoiceCurrentWeek = !isNew ? resumeSale.InvoiceCurrentWeek = resumeSale.InvoiceCurrentWeek - Session.SaleCurrent.ValueFinalSaleWithDiscount : resumeSale.InvoiceCurrentWeek = resumeSale.InvoiceCurrentWeek + Session.SaleCurrent.ValueFinalSaleWithDiscount;       
            resumeSale.InvoiceCurrentMonth = !isNew ? resumeSale.InvoiceCurrentMonth = resumeSale.InvoiceCurrentMonth - Session.SaleCurrent.ValueFinalSaleWithDiscount : resumeSale.InvoiceCurrentMonth = resumeSale.InvoiceCurrentMonth + Session.SaleCurrent.ValueFinalSaleWithDiscount;

            // The first stored summary row is updated in place. GetFirst is assumed to return a
            // row, because a null one would fail at the first field read. The row is the server's
            // summary kept on the device, so it is not queued for upload (it has no Sync column).
            repositorySale.Update(resumeSale, true);
        }
    }
}
