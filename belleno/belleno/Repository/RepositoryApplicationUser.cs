/*
 * Loads the locally stored application user together with a Company row, and lists salesmen. The
 * ApplicationUser table is read as if its first row is the user that matters, whatever key is
 * asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _belleno.Model.Authentication;
using _belleno.Model.Administration;
using static _belleno.Common.Enums;
using SQLite;
using _belleno.Model.Commercial;
using _belleno.Common;
using Xamarin.Forms;

namespace _belleno.Repository
{
    public class RepositoryApplicationUser : Repository<ApplicationUser>
    {
        /// <summary>
        /// Id is ignored: the first ApplicationUser row is returned for any key passed, or null
        /// when the table is empty.
        /// </summary>
        public override ApplicationUser GetById(Guid Id)
        {
            lock (locker)
            {
                var query = conn.Query<ApplicationUser>("SELECT * FROM ApplicationUser");

                var user = query.FirstOrDefault();
              

                return user;
            }
        }


        public override ApplicationUser GetFirst()
        {
            lock (locker)
            {
                var query = conn.Query<ApplicationUser>("SELECT * FROM ApplicationUser LIMIT 1");

                var user = query.FirstOrDefault();
                if (user != null)
                {
                    // The company is simply the first Company row and is not matched by any key on
                    // the user.
                    var queryCompany = conn.Query<Company>("SELECT * FROM Company LIMIT 1");
                    user.Company = queryCompany.FirstOrDefault();
                }

                return user;
            }
        }

        public IEnumerable<Salesman> GetAllSalesman(string orderBy, bool active = true)
        {
            lock (locker)
            {
                // The filter column here is IsActive, not the Active column the base GetAll uses,
                // and active defaults to true.
                var WhereActive = active ? "WHERE IsActive = 1 " : "";

                var query = conn.Query<Salesman>("SELECT * FROM Salesman " + WhereActive + "  ORDER BY " + orderBy);
                return query;
            }
        }






    }
}
