/*
 * Reads and deletes the item lines of a sale. GetBySaleIdDetail also attaches each item's product,
 * with that product's details, through RepositoryProduct.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _belleno.Model.Commercial;

namespace _belleno.Repository
{
    public class RepositorySaleItem : Repository<SaleItem>
    {
        public bool DeleteBySaleId(Guid SaleId)
        {
            lock (locker)
            {
                var result = conn.Query<SaleItem>(string.Format("DELETE FROM SaleItem WHERE SaleId = '{0}'", SaleId));
                return result.Any() ? false : true;
            }
        }

        public IEnumerable<SaleItem> GetBySaleId(Guid SaleId)
        {
            lock (locker)
            {
                // Items marked IsDeleted = 1 are left out, although DeleteBySaleId removes every
                // row for the sale, deleted or not.
                var result = conn.Query<SaleItem> (string.Format(@"SELECT *
                                                                FROM SaleItem
                                                                WHERE SaleId = '{0}' AND IsDeleted = 0;", SaleId));
                return result;
            }
        }

        public IEnumerable<SaleItem> GetBySaleIdDetail(Guid SaleId)
        {
            lock (locker)
            {
                // Quantity is read a second time as QuantityOrigin, so each item keeps the
                // quantity it was loaded with even after Quantity is edited.
                var resultOk = conn.Query<SaleItem>(string.Format(@"SELECT *, Quantity as QuantityOrigin
                                                                FROM SaleItem
                                                                WHERE SaleId = '{0}' AND IsDeleted = 0;", SaleId));
                RepositoryProduct productRepository = new RepositoryProduct();
                foreach (SaleItem item in resultOk)
                {
                    var product = productRepository.GetByIdDetail(item.ProductId);
                    item.Product = product;
                }

                // Runs one product query per item, then sorts the items by product name instead of
                // by stored order.
                return resultOk.OrderBy(ew => ew.Product.Name);
            }
        }
    }
}
