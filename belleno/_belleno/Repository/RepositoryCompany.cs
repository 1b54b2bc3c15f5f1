/*
 * Reads company rows from the local database under the inherited lock, either by id or by taking
 * the first stored row.
 */
using System;
using System.Linq;
using _belleno.Model.Administration;

namespace _belleno.Repository
{
    public class RepositoryCompany : Repository<Company>
    {
        #region Overrides public Company GetById(Guid Id)

        public override Company GetById(Guid Id)
        {
            lock (locker)
            {
                var lista = conn.Query<Company>(String.Format("SELECT * FROM Company WHERE CompanyId = '{0}'", Id));

                return lista.FirstOrDefault();
            }
        }
        #endregion

        #region Overrides Company GetFirst()

        public override Company GetFirst()
        {
            lock (locker)
            {
                // LIMIT 1 has no ORDER BY, so when there are several companies the row returned is
                // whichever one SQLite yields first. An empty table gives null.
                var lista = conn.Query<Company>("SELECT * FROM Company LIMIT 1");

                return lista.FirstOrDefault();
            }
        }
        #endregion

    }
}
