/*
 * Manages product rows. Inserts and updates go straight to the repository, while marking the
 * current product uses FreeSql updates inside one transaction. Products use a state column in
 * which 1 means loaded, 0 unloaded and 9 deleted.
 */
using FreeSql;
using Garretor.Dispenser;
using Garretor.Dispenser.Managers.SQLiteManagers;
using Garretor.Product.Entities;
using Garretor.Repositories;
using Microsoft.Extensions.Logging;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Garretor.Product.Managers
{
    /// <summary>
    /// 产品管理器
    /// </summary>
    public class ProductManager : SQLiteManager<Product_row>, IProductManager
    {
        public IRepository _repository { get; private set; }
        public IFreeSql _freeSql { get; private set; }
        private readonly int StateDelete = 9;
        private readonly int StateLoaded = 1;
        private readonly int StateUnLoaded = 0;

        public ProductConfig ProductConfig { get; set; } = new ProductConfig();
        public ProductManager(IFreeSql freeSql, IRepository repository) : base(repository)
        {
            _freeSql = freeSql;
            _repository = repository;

        }

        public async Task<Product_row> InsertProductAsync(Product_row product)
        {
            return await _repository.InsertAsync(product);
        }
        public async Task<int> UpdateProductAsync(Product_row product)
        {
            return await _repository.UpdateAsync(product);
        }

        /// <summary>
        /// Returns true once the transaction commits and false on any exception, which is
        /// swallowed. An id with no row still returns true, after every loaded product has been
        /// unloaded.
        /// </summary>
        public bool SetCurrentProductAsync(long id, string userId)
        {
            bool ret = false;
            try
            {
                // Unloading before loading, in one transaction, leaves the chosen row as the only
                // loaded one. If the second update throws, both updates roll back.
                _freeSql.Transaction(() =>
                {//事务
                    _freeSql.Update<Product_row>()
                         .Set(x => x.State, StateUnLoaded)
                         .Where(x => x.State == StateLoaded && x.State != StateDelete)
                         .ExecuteAffrows();
                    // UpdateTime is stamped with local time.
                    _freeSql.Update<Product_row>()
                         .Set(x => x.State, StateLoaded)
                         .Set(x => x.UpdateTime, DateTime.Now)
                         .Set(x => x.LoadUserId, userId)
                         .Where(x => x.Id == id)
                         .ExecuteAffrows();
                });
                ret= true;
            }
            catch {}
            return ret;
        }

    }
}
