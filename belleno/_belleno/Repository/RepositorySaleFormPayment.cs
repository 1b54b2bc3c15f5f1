/*
 * Deletes and lists the SaleFormPayment rows that link a sale to its form of payment, matching on
 * SaleId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _belleno.Model.Commercial;

namespace _belleno.Repository
{
    public class RepositorySaleFormPayment : Repository<SaleFormPayment>
    {
        public bool DeleteBySaleId(Guid SaleId)
        {
            lock (locker)
            {
                var result = conn.Query<SaleFormPayment>(string.Format("DELETE FROM SaleFormPayment WHERE SaleId = '{0}'", SaleId));
                // Returns false only when the DELETE query hands back rows; otherwise it returns
                // true.
                return result.Any() ? false : true;
            }
        }

        public IEnumerable<SaleFormPayment> GetBySaleId(Guid SaleId)
        {
            lock (locker)
            {
                var result = conn.Query<SaleFormPayment> (string.Format(@"SELECT *
                                                                          FROM SaleFormPayment
                                                                          WHERE SaleId = '{0}';", SaleId));
                return result;
            }
        }
    }
}
