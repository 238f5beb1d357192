/*
 * Gives product log rows the SQLite manager behavior of its base class, and exposes the repository
 * it was given.
 */
using Garretor.Dispenser.Managers.SQLiteManagers;
using Garretor.Product.Entities;
using Garretor.Repositories;
namespace Garretor.Product.Managers
{
    public class ProductLogManager : SQLiteManager<ProductLog_row>, IProductLogManager
    {
        public IRepository _repository { get; private set; }
        public ProductLogManager(IRepository repository) : base(repository)
        {
            this._repository = repository;
        }
    }
}
