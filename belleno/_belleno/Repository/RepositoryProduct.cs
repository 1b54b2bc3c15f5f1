/*
 * Queries and updates products in the local database. Each product is joined to its brand, unit
 * type, category and optional NCM tax code, so names come back alongside the ids. The listing
 * methods share one join shape and take an optional ORDER BY text, which defaults to newest first,
 * and an active filter that is off by default. The stock methods read a product with the inherited
 * GetById, change QuantityStock and write it back with the inherited Update, all under the
 * inherited lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _belleno.Model.Commercial;
using _belleno.Common;

namespace _belleno.Repository
{
    public class RepositoryProduct : Repository<Product>
    {
        #region Overrides public IEnumerable<Product> Select(string field, string searchr, int rowCount, int offset, string orderBy = null, bool active = false)

        /// <summary>
        /// searchr is used as given. A null value yields "%%", which matches any non-null value,
        /// and surrounding spaces stay in the pattern, unlike in the trimmed client search.
        /// </summary>
        public override IEnumerable<Product> Select(string field, string searchr, int rowCount, int offset, string orderBy = null, bool active = false)
        {
            string getOrderBy = orderBy != null ? $" ORDER BY {orderBy}" : " ORDER BY CreatedAt DESC";
            string getActive = active ? "T.Active = 1 AND " : "";
            string like = "%" + searchr + "%";


            lock (locker)
            {
                // The seven ? markers are filled in order by the seven like arguments. Brand,
                // TypeUnit and Category use INNER JOINs, so a product missing any of them is never
                // returned. TributeNCM uses a LEFT JOIN, so the joined NCM is null for products
                // without one.
                var lista = conn.Query<Product>(string.Format(
                    @"SELECT T.*, M.Name AS Brand, TU.Initials AS TypeUnit, TU.IsFractioned, TU.Description AS TypeUnitDescription, TR.NCM AS NCM, CA.Name AS Category
                                                              FROM Product T
                                                              INNER JOIN Brand M ON M.BrandId = T.BrandId
                                                              INNER JOIN TypeUnit TU ON TU.TypeUnitId = T.TypeUnitId
                                                              INNER JOIN Category CA ON CA.CategoryId = T.CategoryId
                                                              LEFT JOIN TributeNCM TR ON TR.TributeNCMId = T.TributeNCMId
                                                              WHERE {0}
                                                                    (T.Name LIKE ?
                                                                      OR M.Name LIKE ?
                                                                      OR TU.Initials LIKE ?
                                                                      OR CA.Name LIKE ?
                                                                      OR T.cEAN LIKE ?
                                                                      OR T.NCM LIKE ?
                                                                      OR T.Code LIKE ?)
                                                              {1}
                                                              LIMIT {2} OFFSET {3};",
                    getActive,
                    getOrderBy, rowCount, offset),
                    like,
                    like,
                    like,
                    like,
                    like,
                    like,
                    like);

                return lista;
            }
        }
        #endregion

        #region Overrides public IEnumerable<Product> GetAll(int rowCount, int offset, string orderBy = null, bool active = false)
        /// <summary>
        /// Paged listing with the same joins. When active is true it adds WHERE T.Active = 1;
        /// otherwise every product is included.
        /// </summary>
        public override IEnumerable<Product> GetAll(int rowCount, int offset, string orderBy = null, bool active = false)
        {
            string getOrderBy = orderBy != null ? $" ORDER BY {orderBy}" : " ORDER BY CreatedAt DESC";
            string getActive = active ? "WHERE T.Active = 1" : "";

            lock (locker)
            {
                var lista = conn.Query<Product>(String.Format(
                        @"SELECT T.*, M.Name AS Brand, TU.Initials AS TypeUnit, TU.IsFractioned, TU.Description AS TypeUnitDescription,  TR.NCM AS NCM, CA.Name AS Category
                                                              FROM Product T
                                                              INNER JOIN Brand M ON M.BrandId = T.BrandId
                                                              INNER JOIN TypeUnit TU ON TU.TypeUnitId = T.TypeUnitId
                                                              INNER JOIN Category CA ON CA.CategoryId = T.CategoryId
                                                              LEFT JOIN TributeNCM TR ON TR.TributeNCMId = T.TributeNCMId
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

        #region Overrides public IEnumerable<Product> GetAll(string orderBy = null, bool active = false)
        /// <summary>
        /// Same joins without LIMIT or OFFSET, so one call loads every matching product.
        /// </summary>
        public override IEnumerable<Product> GetAll(string orderBy = null, bool active = false)
        {
            string getOrderBy = orderBy != null ? $" ORDER BY {orderBy}" : " ORDER BY CreatedAt DESC";
            string getActive = active ? "WHERE T.Active = 1" : "";

            lock (locker)
            {
                var lista = conn.Query<Product>(
                                                                @"SELECT T.*,M.Name AS Brand, TU.Initials AS TypeUnit, TU.IsFractioned, TU.Description AS TypeUnitDescription,  TR.NCM AS NCM, CA.Name AS Category
                                                              FROM Product T
                                                              INNER JOIN Brand M ON M.BrandId = T.BrandId
                                                              INNER JOIN Category CA ON CA.CategoryId = T.CategoryId
                                                              INNER JOIN TypeUnit TU ON TU.TypeUnitId = T.TypeUnitId
                                                              LEFT JOIN TributeNCM TR ON TR.TributeNCMId = T.TributeNCMId
                                                              " + getActive + @"
                                                              " + getOrderBy);

                return lista;
            }
        }
        #endregion

        #region Public Product GetByIdDetail(Guid ProductId)

        /// <summary>
        /// Returns one product with its joined names, or null when the id is unknown or one of the
        /// required joins finds no row.
        /// </summary>
        public Product GetByIdDetail(Guid ProductId)
        {
            lock (locker)
            {
                var produto = conn.Query<Product>(string.Format(
                    @"SELECT T.*, M.Name AS Brand, TU.Initials AS TypeUnit, TU.IsFractioned, TU.Description AS TypeUnitDescription, TR.NCM, CA.Name AS Category
                                                              FROM Product T
                                                              INNER JOIN Brand M ON M.BrandId = T.BrandId
                                                              INNER JOIN TypeUnit TU ON TU.TypeUnitId = T.TypeUnitId
                                                              INNER JOIN Category CA ON CA.CategoryId = T.CategoryId
                                                              LEFT JOIN TributeNCM TR ON TR.TributeNCMId = T.TributeNCMId

                                                              WHERE T.ProductId = '{0}'", ProductId));

                return produto.FirstOrDefault();
            }
        }
        #endregion

        #region Public Int GetCountStock()
        public int GetCountStock()
        {

            lock (locker)
            {
                // Sums QuantityStock over active products only, so stock held by inactive products
                // is not counted.
                int count = conn.ExecuteScalar<int>("SELECT SUM(QuantityStock) FROM PRODUCT WHERE Active = 1");
                return count;
            }
        }
        #endregion

        #region Public Void UpdateStockSale(IEnumerable<SaleItem> products, bool restoreBackup)
        /// <summary>
        /// Applies a sale's items to stock. Nothing happens when the list is null or when the
        /// current session sale's type is a budget, so budgets never change stock.
        /// </summary>
        public void UpdateStockSale(IEnumerable<SaleItem> products, bool restoreBackup)
        {
            if (products == null)
                return;

            if (Session.SaleCurrent.TypeSale.IsBudget)
                return;

            lock (locker)
            {
                foreach (var product in products)
                {
                    // Each item's product is read from the database and written back one at a
                    // time.
                    var prodOrigem = GetById(product.ProductId);
                    // With restoreBackup the item's QuantityOrigin is added back; otherwise
                    // Quantity is subtracted. Stock 10 with Quantity 3 becomes 7, and a restore
                    // with QuantityOrigin 3 turns 7 back into 10.
                    prodOrigem.QuantityStock = restoreBackup ? prodOrigem.QuantityStock + product.QuantityOrigin : prodOrigem.QuantityStock - product.Quantity;
                    Update(prodOrigem);
                }
            }
        } 
        #endregion

        #region Public Void UpdateStockSale(Guid productId, decimal quantity, bool restoreBackup)
        /// <summary>
        /// Single-product form of the stock update. Unlike the list form, it does not check the
        /// session sale type, so it changes stock even for a budget.
        /// </summary>
        public void UpdateStockSale(Guid productId, decimal quantity, bool restoreBackup)
        {

            lock (locker)
            {
                var prodOrigem = GetById(productId);
                // With stock 10 and quantity 2.5, a normal call leaves 7.5 and a restore leaves
                // 12.5.
                prodOrigem.QuantityStock = restoreBackup ? prodOrigem.QuantityStock + quantity : prodOrigem.QuantityStock - quantity;
                Update(prodOrigem);

            }
        } 
        #endregion
    }
}
