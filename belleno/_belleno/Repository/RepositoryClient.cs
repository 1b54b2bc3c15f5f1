/*
 * Reads and deletes client rows in the local SQLite database by building SQL text, using the
 * connection conn and the lock object locker inherited from the generic Repository base. Each
 * method holds the lock for its whole query, so calls that share that lock use the connection one
 * at a time. Search patterns go in as ? parameters, matched by position to the trailing arguments.
 * Ids, ORDER BY text, LIMIT and OFFSET are formatted straight into the statement. The SQLite
 * mapper turns each result into a list of Client.
 */
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using _belleno.Model.Commercial;
using _belleno.Common;

namespace _belleno.Repository
{
    public class RepositoryClient : Repository<Client>
    {
        #region Overrides public Client GetById(Guid Id)

        /// <summary>
        /// Returns the client with the given id, or null when no row matches. The LEFT JOIN keeps
        /// clients that have no matching salesman, and their FirstName and LastName then come back
        /// null.
        /// </summary>
        public override Client GetById(Guid Id)
        {
            lock (locker)
            {
                var lista = conn.Query<Client>(String.Format(
                        @"SELECT C.*, SM.FirstName, SM.LastName
                        FROM Client C
                        LEFT JOIN Salesman SM ON SM.ApplicationUserId = C.ApplicationUserId
                        WHERE ClientId = '{0}'", Id));

                return lista.FirstOrDefault();
            }
        }
        #endregion

        public IEnumerable<Client> Select(String searchr, int rowCount, int offset, string orderBy = null, bool active = true)
        {
            // orderBy goes in verbatim after ORDER BY, so it must be valid SQL such as "Name ASC".
            // A null orderBy sorts newest first.
            string getOrderBy = orderBy != null ? $" ORDER BY {orderBy}" : " ORDER BY CreatedAt DESC";
            string getActive = active ? " Active = 1 AND " : "";
            // A null or blank search becomes the pattern "%%", which matches any non-null value,
            // so the call acts as a plain paged listing. A search of " ana " becomes "%ana%".
            string search = string.IsNullOrEmpty(searchr) ? "": searchr.Trim();
            string like = "%" + search + "%";
            
            lock (locker)
            {
                // The six ? markers are filled in order by the six like arguments. getActive ends
                // with AND, so it goes in front of the bracketed OR group.
                var lista = conn.Query<Client>(String.Format(
                         @"SELECT *
                                                   FROM Client
                                                   WHERE {0} (Name LIKE ?
                                                           OR NameFantasy LIKE ?
                                                           OR CityName LIKE ?
                                                           OR Neighborhood LIKE ?
                                                           OR Document LIKE ?
                                                           OR Code LIKE ?)
                                                   {1}
                                                   LIMIT {2} OFFSET {3}",
                        getActive,
                        getOrderBy,
                        rowCount,
                        offset),
                        like,
                        like,
                        like,
                        like,
                        like,
                        like);
                

                return lista;
            }
        }

        public IEnumerable<Client> Select(Guid? clientId, string searchr, int rowCount, int offset, Guid? salesmanId)
        {
            //Evitar valores nulos
            string search = string.IsNullOrEmpty(searchr) ? "" : searchr.Trim();
            string like = "%" + search + "%";
            // When a clientId is given, the name columns drop out of the search and the query is
            // pinned to that one client. The number of ? markers then falls from six to four.
            string byName = !clientId.HasValue ? "OR Name LIKE ? OR NameFantasy LIKE ?" : "";
            string byClientId = !clientId.HasValue ? "" : $" AND ClientId = '{clientId}' ";
            string bySalesmanById = !salesmanId.HasValue ? "" : $" AND ApplicationUserId = '{salesmanId}' ";
            var args = new List<object>();
            

            string getOrSearch = string.IsNullOrEmpty(search) ? "" : $@"AND (CityName LIKE ?
                                                              OR Neighborhood LIKE ?
                                                              OR Document LIKE ?
                                                              OR Code LIKE ?
                                                              {byName})";

            // args must line up with the ? markers in getOrSearch. With clientId null and search
            // "12" there are six arguments; with a clientId and search "12" there are four. An
            // empty search gives none, because the clause is left out.
            if (!string.IsNullOrEmpty(search))
            {
                args.AddRange(new object[] { like, like, like, like });

                if (!clientId.HasValue)
                    args.AddRange(new object[] { like, like });
            }

            lock (locker)
            {
                // WHERE 1 = 1 lets every optional filter start with AND. Results are always
                // ordered by Name.
                var lista = conn.Query<Client>(String.Format(
                        @"SELECT *
                                                   FROM Client
                                                   WHERE 1 = 1 
                                                   {0} 
                                                   {1} 
                                                   {2}
                                                   ORDER BY Name
                                                   LIMIT {3} OFFSET {4}",
                        byClientId,
                        getOrSearch,
                        bySalesmanById,
                        rowCount,
                        offset),
                        args.ToArray());

                return lista;
            }
        }

        #region Public Void GetAll(int rowCount, int offset, string orderBy = null, bool active = false)

        /// <summary>
        /// Unlike Select, active defaults to false here. That emits no WHERE clause, so inactive
        /// clients are returned too.
        /// </summary>
        public override IEnumerable<Client> GetAll(int rowCount, int offset, string orderBy = null, bool active = false)
        {
            string getOrderBy = orderBy != null ? $" ORDER BY {orderBy}" : " ORDER BY CreatedAt DESC";
            string getActive = active ? "WHERE Active = 1" : "";
            lock (locker)
            {
                var lista = conn.Query<Client>(String.Format(
                        @"SELECT *
                                                   FROM Client
                                                   {0}
                                                   {1}
                                                   LIMIT {2} OFFSET {3};",
                        getActive,
                        getOrderBy,
                        rowCount,
                        offset));

                return lista;
            }
        }
        #endregion

        
        /// <summary>
        /// Deletes every client row whose id is not in clientIds, so the listed clients are the
        /// ones kept.
        /// </summary>
        public virtual void DeleteByClientIds(IEnumerable<Guid> clientIds)
        {
            lock (locker)
            {
                // Ids are joined with ',' inside the outer quotes to form 'a','b'. An empty
                // sequence gives NOT IN (''), which matches every row and removes all clients.
                var items = string.Join("','", clientIds.Select(ew => ew));
                int count = conn.Execute($"DELETE FROM Client WHERE ClientId NOT IN ('{items}')");
            }
        }
    }
}
