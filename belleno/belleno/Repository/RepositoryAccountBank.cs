/*
 * Reads AccountBank rows with SQL written directly against the AccountBank table. It replaces the
 * generic sorted listing and adds a lookup by key that RepositoryBankSlip uses to attach account
 * details to bank slips.
 */
using _belleno.Common;
using _belleno.Model.Financial;

using SQLite;

using System;
using System.Collections.Generic;
using System.Linq;

namespace _belleno.Repository
{
    public class RepositoryAccountBank : Repository<AccountBank>
    {
        /// <summary>
        /// active is ignored, so inactive accounts are listed too; a null orderBy sorts newest
        /// CreatedAt first.
        /// </summary>
        public override IEnumerable<AccountBank> GetAll(string orderBy = null, bool active = false)
        {
            var OrderBy = orderBy == null ? " ORDER BY CreatedAt DESC" : " ORDER BY " + orderBy;

            lock (locker)
            {
                var query = conn.Query<AccountBank>("SELECT * FROM AccountBank\r\n" +
                                                    "                                                              " + OrderBy);
                return query;
            }
        }

        public AccountBank GetByIdDetail(Guid AccountBankId)
        {
            lock (locker)
            {
                var query = conn.Query<AccountBank>(string.Format("SELECT * FROM AccountBank\r\n" +
                                                                  "                                                                WHERE AccountBankId = '{0}';", AccountBankId));
                // Null when no account has that key.
                var AccountBank = query.FirstOrDefault();
              
                return AccountBank;
            }
        }


    }
}
