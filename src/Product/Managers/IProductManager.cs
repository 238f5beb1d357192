/*
 * SQLite manager contract for Product_row records, adding a ProductConfig property, async insert
 * and update of a product, and a call setting the current product by id for a user.
 */
using Garretor.Dispenser.Managers.SQLiteManagers;
using Garretor.Product.Entities;
using System.Threading.Tasks;
using Garretor.Dispenser;

namespace Garretor.Product.Managers
{
    public interface IProductManager : ISQLiteManager<Product_row>
    {
        ProductConfig ProductConfig { get; set; }
        Task<Product_row> InsertProductAsync(Product_row product);
        Task<int> UpdateProductAsync(Product_row product);
        bool SetCurrentProductAsync(long id, string userId);
    }
}
