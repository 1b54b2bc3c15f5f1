/*
 * Deletes and lists the accounts receivable releases that belong to one sale. Rows are matched on
 * their SaleId column rather than on the table's own key, and the class builds on the generic
 * repository.
 */
using static _belleno.Common.Enums;
using _belleno.Model.Financial;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _belleno.Repository
{
    public class RepositoryAccountsReceivableRelease : Repository<AccountsReceivableRelease>
    {
        public bool DeleteBySaleId(Guid SaleId)
        {
            lock (locker)
            {
                // A DELETE returns no rows through Query, so this returns true whether or not any
                // release was removed; no sync flag is set for the deleted rows.
                var query = conn.Query<AccountsReceivableRelease>(string.Format("DELETE FROM AccountsReceivableRelease WHERE SaleId = '{0}'", SaleId));
                if (query.Any())
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public IEnumerable<AccountsReceivableRelease> GetBySaleId(Guid SaleId)
        {
            lock (locker)
            {
                // Releases come back in SQLite's default order, and an unknown sale gives an empty
                // list.
                var query = conn.Query<AccountsReceivableRelease>(string.Format("SELECT *\r\n" +
                                                                                "                                                                          FROM AccountsReceivableRelease\r\n" +
                                                                                "                                                                          WHERE SaleId = '{0}';", SaleId));
                return query;
            }
        }

    }
}
