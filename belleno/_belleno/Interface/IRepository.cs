/*
 * Generic repository contract for reference-type entities: add, update, delete, paged or filtered
 * reads, and calls that list and mark records for web sync. It extends IDisposable, so callers
 * should dispose each repository.
 */
using System;
using System.Collections.Generic;


namespace _belleno.Interface
{
    public interface IRepository<TEntity> : IDisposable where TEntity : class
    {
        /// <summary>
        /// Every add and update overload takes the same fromGet flag, false by default.
        /// </summary>
        IEnumerable<TEntity> Add(IEnumerable<TEntity> obj, bool fromGet = false);
        TEntity Add(TEntity obj, bool fromGet = false);
        bool AddOrUpdate(TEntity obj, bool fromGet = false);
        bool Update(TEntity obj, bool fromGet = false);
        void UpdateSyncToWeb(IEnumerable<TEntity> obj);
        void UpdateSyncToWeb(TEntity obj);
        bool DeleteById(Guid Id);
        void Delete();
        void DropTable();
        IEnumerable<TEntity> GetAll();
        IEnumerable<TEntity> GetAll(string orderBy, bool active = false);
        /// <summary>
        /// rowCount and offset page results; orderBy and active default to null and false.
        /// </summary>
        IEnumerable<TEntity> GetAll(int rowCount, int offset, string orderBy = null, bool active = false);
        TEntity GetById(Guid Id);
        TEntity GetFirst();
        /// <summary>
        /// Active is nullable, so null is a third choice beside true and false.
        /// </summary>
        int GetCount(bool? Active);
        IEnumerable<TEntity> Select(string field, string searchr);
        IEnumerable<TEntity> Select(string field, string searchr, int rowCount, int offset, string orderBy = null, bool active = false);

        IEnumerable<TEntity> GetAllPostWeb();
        IEnumerable<TEntity> GetAllPutWeb();
        IEnumerable<TEntity> GetAllSyncWeb(bool _new);

    }

}
