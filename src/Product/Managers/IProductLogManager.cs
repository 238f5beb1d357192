/*
 * Insert and paged query for product log rows, adding nothing to ISQLiteManager.
 */
using Garretor.Dispenser.Managers.SQLiteManagers;
using Garretor.Product.Entities;

namespace Garretor.Product.Managers
{
    public interface IProductLogManager : ISQLiteManager<ProductLog_row>
    {
    }
}
