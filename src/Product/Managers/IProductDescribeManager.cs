/*
 * Insert and paged query for product description rows, adding nothing to ISQLiteManager.
 */
using Garretor.Dispenser.Managers.SQLiteManagers;
using Garretor.Product.Entities;

namespace Garretor.Product.Managers
{
    public interface IProductDescribeManager : ISQLiteManager<ProductDescribe_row>
    {
    }
}
