/*
 * Loads fiscal invoices from the local database together with their referenced-invoice rows. Those
 * rows are fetched through a separate RepositoryFiscalInvoiceReferenced instance and appended to
 * each invoice's FiscalInvoiceReferenced list. All queries run under the inherited lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _belleno.Model.Fiscal;

namespace _belleno.Repository
{
    public class RepositoryFiscalInvoice : Repository<FiscalInvoice>
    {
        #region Public FiscalInvoice GetBySaleId(Guid SaleId)

        /// <summary>
        /// Returns the invoice for a sale, with the sale date, totals and client name joined in, or
        /// null. The INNER JOINs drop any invoice whose sale, or whose sale's client, is missing.
        /// </summary>
        public FiscalInvoice GetBySaleId(Guid SaleId)
        {
            lock (locker)
            {
                var fiscalInvoice = conn.Query<FiscalInvoice>(string.Format(
                    @"SELECT F.*, P.CreatedAt as CreatedAtSale, P.ValueFinalSale, C.Name AS ClientName, P.ValueFinalSaleWithDiscount
                                                          FROM FiscalInvoice F
                                                          INNER JOIN Sale P ON P.SaleId = F.SaleId
                                                          INNER JOIN Client C ON C.ClientId = P.ClientId
                                                          WHERE F.SaleId = '{0}';", SaleId));

                if (fiscalInvoice.Any())
                {
                    var repoReference = new RepositoryFiscalInvoiceReferenced();
                    // Only the first invoice row gets references, which matches the single invoice
                    // the method returns.
                    var references = repoReference.GetByFiscalInvoiceId(fiscalInvoice.FirstOrDefault().FiscalInvoiceId);

                    if (references.Any())
                        fiscalInvoice.FirstOrDefault().FiscalInvoiceReferenced.AddRange(references);
                }

                return fiscalInvoice.FirstOrDefault();
            }
        }
        #endregion

        /// <summary>
        /// Counts invoices created in the current local calendar month; the whole table is loaded
        /// into memory before filtering, and this runs within the lock.
        /// </summary>
        public override int GetCount(bool? Active = default)
        {
            // The current date is read once, so every row is checked against the same month and
            // year. In March, for example, only rows from March of this year count; March rows
            // from other years are left out.
            DateTime atualDate = DateTime.Now;
            lock (locker)
            {
                return conn.Table<FiscalInvoice>().ToList().Where(d => d.CreatedAt.Month == atualDate.Month && d.CreatedAt.Year == atualDate.Year).Count();
            }
        }
        public override IEnumerable<FiscalInvoice> GetAllPostWeb()
        {
            lock (locker)
            {
                // Selects invoices whose Sync column is 1, then runs one reference query per
                // invoice returned.
                var lista = conn.Query<FiscalInvoice>(@"SELECT *
                                                                FROM FiscalInvoice P
                                                                WHERE Sync = 1");

                if (lista.Any())
                {
                    var repoReference = new RepositoryFiscalInvoiceReferenced();
                    foreach (var item in lista)
                    {
                        var references = repoReference.GetByFiscalInvoiceId(item.FiscalInvoiceId);

                        item.FiscalInvoiceReferenced.AddRange(references);
                    }
                }

                return lista;
            }
        }
    }
}
