/*
 * SQLite manager contract for ProductBackup_row records, adding a query that returns
 * ProductBackup_count items.
 */
using Garretor.Dispenser.Managers.SQLiteManagers;
using Garretor.Product.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garretor.Product.Managers
{
    public interface IProductBackupManager : ISQLiteManager<ProductBackup_row>
    {
        Task<List<ProductBackup_count>> GetCountByIdAsync();
    }
}
