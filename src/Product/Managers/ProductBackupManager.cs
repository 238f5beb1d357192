/*
 * Stores and reads product backup rows in SQLite through the shared manager base, keeping the
 * FreeSql instance for queries the repository does not cover.
 */
using FreeSql;
using Garretor.Dispenser.Managers.SQLiteManagers;
using Garretor.Product.Entities;
using Garretor.Repositories;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garretor.Product.Managers
{

    /// <summary>
    /// 产品备份管理器
    /// </summary>
    public class ProductBackupManager : SQLiteManager<ProductBackup_row>, IProductBackupManager
    {
        public IFreeSql freeSql { get; private set; }
        public IRepository _repository { get; private set; }

        public ProductBackupManager(IFreeSql freeSql, IRepository repository) : base(repository)
        {
            this.freeSql = freeSql;
            this._repository = repository;
        }


        /// <summary>
        /// Counts backups per product row id over the whole table, including rows whose log state
        /// marks them deleted, giving one entry per distinct id.
        /// </summary>
        public async Task<List<ProductBackup_count>> GetCountByIdAsync()
        {
            return await freeSql.Select<ProductBackup_row>()
            .GroupBy(x => x.ProductRowId)
            .ToListAsync(x => new ProductBackup_count()
            {
                Id = x.Key,
                Count = x.Count()
            });
        }

    }
}
