/*
 * Deletes and reads the rows that link fiscal invoices to their referenced invoices, each inside
 * the inherited lock.
 */
using System;
using System.Collections.Generic;
using _belleno.Model.Fiscal;

namespace _belleno.Repository
{
    public class RepositoryFiscalInvoiceReferenced : Repository<FiscalInvoiceReferenced>
    {
        public void DeleteBySaleId(Guid SaleId)
        {
            lock (locker)
            {
                // Removes every referenced row that carries the given SaleId.
                var lista = conn.Query<FiscalInvoice>(String.Format("DELETE FROM FiscalInvoiceReferenced WHERE SaleId = '{0}'", SaleId));
            }
        }
        public IEnumerable<FiscalInvoiceReferenced> GetByFiscalInvoiceId(Guid FiscalInvoiceId)
        {
            lock (locker)
            {
                // Returns an empty list when the invoice has no references. GetBySaleId checks for
                // this with Any before it appends.
                var lista = conn.Query<FiscalInvoiceReferenced>(string.Format(
                    @"SELECT *
                                                                FROM FiscalInvoiceReferenced
                                                                WHERE FiscalInvoiceId = '{0}';", FiscalInvoiceId));

                return lista;
            }
        }
    }
}
