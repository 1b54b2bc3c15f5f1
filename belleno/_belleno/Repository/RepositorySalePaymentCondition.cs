/*
 * Deletes and lists the SalePaymentCondition rows of a sale by SaleId. RepositorySale uses these
 * to attach a sale's payment conditions and to choose its PaymentCondition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _belleno.Common;
using _belleno.Model.Commercial;

namespace _belleno.Repository
{
    public class RepositorySalePaymentCondition : Repository<SalePaymentCondition>
    {
        public bool DeleteBySaleId(Guid SaleId)
        {
            lock (locker)
            {
                var result = conn.Query<SalePaymentCondition>(string.Format("DELETE FROM SalePaymentCondition WHERE SaleId = '{0}'", SaleId));
                // True unless the DELETE query returns rows, the same rule
                // RepositorySaleFormPayment uses.
                return result.Any() ? false : true;
            }
        }

        public IEnumerable<SalePaymentCondition> GetBySaleId(Guid SaleId)
        {
            lock (locker)
            {
                var result = conn.Query<SalePaymentCondition> (string.Format(@"SELECT *
                                                                              FROM SalePaymentCondition
                                                                              WHERE SaleId = '{0}';", SaleId));
                return result;

            }
        }
    }
}
