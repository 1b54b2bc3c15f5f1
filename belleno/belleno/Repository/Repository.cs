/*
 * Generic SQLite data access for one entity type, built on sqlite-net's table mapping. Key-based
 * statements assume the key column is the table name followed by "Id", so Client is keyed by
 * ClientId. Single-row writes mark the row Sync = 1 and set the Dashboard SyncPending flag unless
 * the caller says the data came from the server. GetAllPostWeb, GetAllPutWeb and GetAllSyncWeb
 * read those flagged rows, split by New. UpdateSyncToWeb and UpdateAlreadySynchronizedToWeb clear
 * the flags. Most calls run under the static locker, but the sync-flag update methods run without
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using _belleno.Common;
using static _belleno.Common.Enums;
using _belleno.Interface;
using _belleno.Model;
using _belleno.Model.Administration;
using _belleno.Model.Authentication;
using _belleno.Model.Fiscal;
using _belleno.Model.Financial;
using _belleno.Model.Commercial;
using _belleno.Model.Global.Resume;

using SQLite;

using Xamarin.Essentials;

namespace _belleno.Repository
{
    /// <summary>
    /// Subclasses override individual queries and reuse conn and locker; virtual members let them
    /// change the SQL while keeping the same signatures.
    /// </summary>
    public class Repository<TEntity> : IRepository<TEntity>
       where TEntity : class
    {
        /// <summary>
        /// Holds the DataBase whose connection was copied into conn; subclasses query through conn.
        /// </summary>
        protected DataBase Db;
        protected SQLiteConnection conn;


        public Repository()
        {
            // A repository creates a fresh DataBase each time it is constructed, which repeats the
            // connection lookup.
            Db = new DataBase();
            conn = Db.conn;
        }

        /// <summary>
        /// Does nothing, so the connection is not closed when a repository is disposed.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Bulk insert does not mark rows for sync, unlike the single-item Add, regardless of
        /// isSyncProcess.
        /// </summary>
        public virtual IEnumerable<TEntity> Add(IEnumerable<TEntity> entities, Boolean isSyncProcess = false)
        {
            lock (locker)
            {
                // The inserted-row count is discarded and the same enumerable is returned as
                // passed in.
                var result = conn.InsertAll(entities);
                return entities;
            }
        }

        /// <summary>
        /// isSyncProcess is true when the data came from the server, so the row is not flagged for
        /// upload again.
        /// </summary>
        public virtual TEntity Add(TEntity entity, Boolean isSyncProcess = false)
        {
            lock (locker)
            {
                // sqlite-net raises an exception when the primary key already exists; AddOrUpdate
                // overwrites instead.
                var result = conn.Insert(entity);
                if (!isSyncProcess)
                {
                    // Marking happens after the insert, so the UPDATE inside finds the new row by
                    // its key.
                    UpdateDashboardToSync(entity);
                }
                return entity;
            }
        }

        /// <summary>
        /// fromGet works like isSyncProcess elsewhere: when it is true, the row is not marked for
        /// sync. The method returns true even when conn.Update matched no row.
        /// </summary>
        public virtual bool Update(TEntity obj, Boolean fromGet = false)
        {
            lock (locker)
            {
                var result = conn.Update(obj);
                if (!fromGet)
                {
                    UpdateDashboardToSync(obj);
                }
                return true;
            }
        }

        /// <summary>
        /// InsertOrReplace deletes and reinserts on key conflict, so columns not set on entity
        /// are overwritten.
        /// </summary>
        public virtual bool AddOrUpdate(TEntity entity, Boolean isSyncProcess = false)
        {
            lock (locker)
            {
                var result = conn.InsertOrReplace(entity);
                if (!isSyncProcess)
                {
                    UpdateDashboardToSync(entity);
                }
                return true;
            }
        }

        /// <summary>
        /// Items are written one at a time while the lock is held, with no transaction, so a
        /// failure partway through leaves the earlier items written.
        /// </summary>
        public virtual bool AddOrUpdate(IEnumerable<TEntity> obj, Boolean fromGet = false)
        {
            lock (locker)
            {
                foreach (var item in obj)
                {
                    var result = conn.InsertOrReplace(item);
                    if (!fromGet)
                    {
                        UpdateDashboardToSync(item);
                    }
                }
                return true;
            }
        }

        public virtual bool DeleteById(Guid Id)
        {
            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                // The key column is the table name plus "Id", for example DELETE FROM Sale WHERE
                // SaleId = '…'. A DELETE returns no rows through Query, so this returns true
                // whether or not a row was removed.
                var query = conn.Query(mapping, string.Format("DELETE FROM {0} WHERE {1}Id = '" + Id + "'", mapping.TableName, mapping.TableName));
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

        /// <summary>
        /// Empties the table but keeps its definition, unlike DropTable.
        /// </summary>
        public virtual void Delete()
        {
            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                var query = conn.Query(mapping, "DELETE FROM " + mapping.TableName);
            }
        }

        /// <summary>
        /// After this call the table no longer exists, and CreateTable must run again before this
        /// repository can be used.
        /// </summary>
        public virtual void DropTable()
        {
            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                var query = conn.Execute("DROP TABLE " + mapping.TableName);
            }
        }

        public virtual TEntity GetFirst()
        {
            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                // There is no ORDER BY, so "first" is whatever row SQLite returns first.
                var query = conn.Query(mapping, "SELECT * FROM " + mapping.TableName + " LIMIT 1");

                return query.Cast<TEntity>().FirstOrDefault(); ;
            }
        }

        public virtual IEnumerable<TEntity> GetAll(string orderBy, bool active = false)
        {
            lock (locker)
            {
                // Assumes the table has an Active column; orderBy is raw SQL text such as "Name
                // DESC".
                var WhereActive = active ? "WHERE Active = 1 " : "";

                var mapping = conn.GetMapping<TEntity>();
                var query = conn.Query(mapping, "SELECT * FROM " + mapping.TableName + " " + WhereActive + " ORDER BY " + orderBy);
                return query.Cast<TEntity>();
            }
        }

        public virtual IEnumerable<TEntity> GetAll()
        {
            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                // Returns every row, unsorted and unfiltered.
                var query = conn.Query(mapping, "SELECT * FROM " + mapping.TableName);
                return query.Cast<TEntity>();
            }
        }

        public virtual IEnumerable<TEntity> GetAll(int rowCount, int offset, string orderBy = null, bool active = false)
        {
            // A null orderBy falls back to newest CreatedAt first, which requires a CreatedAt
            // column. With rowCount 20 and offset 40, the call returns the third page of 20 rows.
            var OrderBy = orderBy == null ? " ORDER BY CreatedAt DESC" : " ORDER BY " + orderBy;

            var WhereActive = active ? "WHERE Active = 1 " : "";

            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                var query = conn.Query(mapping, string.Format("SELECT * FROM {0} {1} {2} " +
                                                              "LIMIT " + rowCount + " OFFSET " + offset + ";",
                                                              mapping.TableName, WhereActive, OrderBy));
                return query.Cast<TEntity>();
            }
        }

        public virtual TEntity GetById(Guid Id)
        {
            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                // The Guid is compared as text in its default hyphenated form.
                var query = conn.Query(mapping, string.Format("SELECT * FROM {0} WHERE {1}Id = '" + Id + "'", mapping.TableName, mapping.TableName));

                return query.Cast<TEntity>().FirstOrDefault();
            }
        }

        public virtual int GetCount(bool? Active = null)
        {
            // Any non-null value, false included, adds the Active = 1 filter; only null counts
            // every row.
            var whereActive = Active.HasValue ? "WHERE Active = 1" : "";

            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                // COUNT(0) counts every row, just as COUNT(*) does.
                var query = conn.ExecuteScalar<int>("SELECT COUNT(0) FROM " + mapping.TableName + " " + whereActive);
                return query;
            }
        }

        public virtual IEnumerable<TEntity> Select(string field, string searchr)
        {
            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                // field is raw column text, while the search value is bound as a parameter wrapped
                // in % for a substring match. SQLite's LIKE ignores case for ASCII letters.
                var query = conn.Query(mapping, "SELECT * FROM " + mapping.TableName + " WHERE " + field + " like ?", "%" + searchr + "%");

                return query.Cast<TEntity>();
            }
        }

        public virtual IEnumerable<TEntity> Select(string field, string searchr, int rowCount, int offset, string orderBy = null, bool active = false)
        {
            var OrderBy = orderBy == null ? " ORDER BY CreatedAt DESC" : " ORDER BY " + orderBy;

            // The prefix ends in AND so it joins the LIKE condition, giving "WHERE Active = 1 AND
            // Name like ?". Without it the clause is just "WHERE  Name like ?".
            var WhereActive = active ? "Active = 1 AND " : "";

            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                var query = conn.Query(mapping, string.Format("SELECT * " +
                                                              "FROM {0} " +
                                                              "WHERE {1} {2} like ? " +
                                                              "{3} " +
                                                              "LIMIT {4} OFFSET {5}",
                                                              mapping.TableName, WhereActive, field, OrderBy, rowCount, offset),
                                                              "%" + searchr + "%");
                return query.Cast<TEntity>();
            }
        }

        public virtual IEnumerable<TEntity> GetAllPostWeb()
        {
            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                // Rows with Sync = 1 and New = 1. GetAllPutWeb returns the New = 0 counterpart,
                // and GetAllSyncWeb(true) gives the same result as this method.
                var query = conn.Query(mapping, "SELECT *" +
                                                "\r\n                                                      FROM " + mapping.TableName +
                                                "\r\n                                                      WHERE Sync = 1 AND New = 1");

                return query.Cast<TEntity>();
            }
        }

        public IEnumerable<TEntity> GetAllPutWeb()
        {
            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                var query = conn.Query(mapping, "SELECT *" +
                                                "\r\n                                                      FROM " + mapping.TableName +
                                                "\r\n                                                      WHERE Sync = 1 AND New = 0");

                return query.Cast<TEntity>();
            }
        }

        public IEnumerable<TEntity> GetAllSyncWeb(Boolean _new)
        {
            lock (locker)
            {
                var _news = string.Empty;

                // true selects rows with New = 1 and false selects rows with New = 0, both also
                // requiring Sync = 1.
                _news = _new ? " AND New = 1" : " AND New = 0";

                var mapping = conn.GetMapping<TEntity>();
                var query = conn.Query(mapping, "SELECT *" +
                                                "\r\n                                                      FROM " + mapping.TableName +
                                                "\r\n                                                      WHERE Sync = 1 " + _news);

                return query.Cast<TEntity>();
            }
        }

        public virtual TEntity GetSinglePostWeb()
        {
            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                var query = conn.Query(mapping, "SELECT *" +
                                                "\r\n                                                      FROM " + mapping.TableName +
                                                "\r\n                                                      WHERE Sync = 1 AND New = 1");

                // Same filter as GetAllPostWeb, but returns only the first match, or null when
                // none is pending.
                return query.Cast<TEntity>().FirstOrDefault();
            }
        }

        public TEntity GetPutWeb()
        {
            lock (locker)
            {
                var mapping = conn.GetMapping<TEntity>();
                var query = conn.Query(mapping, "SELECT *" +
                                                "\r\n                                                      FROM " + mapping.TableName +
                                                "\r\n                                                      WHERE Sync = 1 AND New = 0");

                // Pending rows with New = 0; returns the first match, or null when there is none.
                return query.Cast<TEntity>().FirstOrDefault();
            }
        }

        public void UpdateSyncToWeb(IEnumerable<TEntity> obj)
        {
            var mapping = conn.GetMapping<TEntity>();

            foreach (TEntity item in obj)
            {
                // Reads the key through reflection using the TableName + "Id" convention. If the
                // entity has no such property, GetProperty returns null and GetValue throws a
                // NullReferenceException.
                var propertyInfo = item.GetType().GetProperty(mapping.TableName + "Id");
                var uid = propertyInfo.GetValue(item, null);

                // Clears both Sync and New on each item with one UPDATE per item, without taking
                // locker.
                var result = conn.Execute(string.Format("UPDATE {0}\r\n                                               SET Sync = 0, New = 0\r\n                                               WHERE {1}Id = '" + uid + "'", mapping.TableName, mapping.TableName));
            }
        }

        public void UpdateSyncToWebPendingStill()
        {
            // Sets the in-memory dashboard flag and the stored Dashboard row together so the two
            // agree.
            Session.Dashboard.SyncPending = true;
            var result = conn.Execute("UPDATE Dashboard SET SyncPending = 1");
        }

        protected void UpdateDashboardToSync(TEntity obj)
        {
            // While Session.Login is true, no row is marked and the dashboard flag is left as it
            // is.
            if (Session.Login)
            {
                return;
            }

            var mapping = conn.GetMapping<TEntity>();

            var propertyInfo = obj.GetType().GetProperty(mapping.TableName + "Id");
            var uid = propertyInfo.GetValue(obj, null);

            // The row is marked first and the dashboard flag second; both UPDATEs run without
            // locker, but callers in this class already hold it.
            var result = conn.Execute(string.Format("UPDATE {0}\r\n                                           SET Sync = 1\r\n                                           WHERE {1}Id = '" + uid + "'", mapping.TableName, mapping.TableName));
            var resultSync = conn.Execute("UPDATE Dashboard SET SyncPending = 1");
            Session.Dashboard.SyncPending = true;
        }

        public void UpdateSyncToWeb(TEntity obj)
        {
            var mapping = conn.GetMapping<TEntity>();
            var propertyInfo = obj.GetType().GetProperty(mapping.TableName + "Id");
            var uid = propertyInfo.GetValue(obj, null);

            // Clears only Sync and leaves New unchanged, unlike the collection overload, which
            // clears both.
            var result = conn.Execute(string.Format("UPDATE {0}\r\n                                           SET Sync = 0\r\n                                           WHERE {1}Id = '" + uid + "'", mapping.TableName, mapping.TableName));
        }

        public void UpdateAlreadySynchronizedToWeb(String table, String field, Guid id)
        {
            // For callers outside TEntity's repository, for example ("Sale", "SaleId", id).
            var result = conn.Execute(string.Format("UPDATE {0} SET Sync = 0, New = 0 WHERE {1} = '{2}'", table, field, id));
        }

        public void UpdateAlreadySynchronizedToWeb(String table, Guid id)
        {
            var result = conn.Execute(string.Format("UPDATE {0} SET Sync = 0, New = 0 WHERE {1}Id = '{2}'", table, table, id));
        }

        /// <summary>
        /// There is no WHERE clause, so field is set on every row of the table; a null value is
        /// stored as an empty string.
        /// </summary>
        public void UpdateGeneric(String table, String field, String value)
        {
            var result = conn.Execute("UPDATE " + table + " SET " + field + " = ?", value ?? string.Empty);
        }

        public void CleanDataGuest()
        {
            // Removes Client rows with one fixed email and Product rows whose Name contains one
            // fixed substring.
            conn.Execute("DELETE FROM Client WHERE Email = 'comercial@vendor.example'");
            conn.Execute("DELETE FROM Product WHERE Name LIKE '%amostra%'");
        }

        /// <summary>
        /// A static field in a generic class is separate for each closed type, so
        /// Repository&lt;Sale&gt; and Repository&lt;Client&gt; lock different objects and only
        /// serialize calls within one entity type.
        /// </summary>
        protected static readonly object locker = new object();
    }
}
