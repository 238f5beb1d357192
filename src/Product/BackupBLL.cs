/*
 * Builds product backups in memory, saves them through a backup manager, and reads them back a
 * page at a time. CreateBackup snapshots a product row. SaveBackupAsync inserts that snapshot and
 * reports success as a bool instead of throwing. Query reads the non-deleted backups of one
 * product row, newest first, and falls back to a globally registered manager when none is passed.
 * Failures in the save and query paths are logged and become false or an empty list.
 */
using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;
using Garretor.Dispenser;
using Garretor.Product.Entities;
using Garretor.Product.Managers;
using Garretor.Repositories;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Garretor.Product
{
    public class BackupBLL
    {
        private readonly int LogStateValue_Deleted = 9;//日志状态删除

        /// <summary>
        /// 根据Product创建备份Backup
        /// 这里没有将备份保存至数据库。
        /// </summary>
        /// <param name="product"></param>
        /// <returns></returns>
        public static ProductBackup_row CreateBackup(Product_row product, string logInfo = null)
        {

            // The data bytes are cloned so that later edits to the product's array do not change
            // the backup.
            var backup = new ProductBackup_row()
            {
                ProductRowId = product.Id,
                ProductId = product.ProductId,
                ProductCreationTime = product.CreationTime,
                Name = product.Name,
                Remark = product.Remark,
                UpdateTime = product.UpdateTime,
                LoadTime = product.LoadTime,
                Data = product.Data == null ? null : (byte[])product.Data.Clone()
            };

            // A null log text leaves BackupLog unassigned.
            if (logInfo != null)
            {
                backup.BackupLog = logInfo;
            }

            return backup;
        }
        public static async Task<bool> SaveBackupAsync(IProductBackupManager _productBackupManager, Product_row product, string logInfo = null, ILogger _logger = null)
        {
            if (_productBackupManager == null)
            {
                return false;
            }
            try
            {
                // Faults from the insert task are handled in the continuation. The catch only sees
                // errors thrown before that task exists, such as from CreateBackup.
                return await _productBackupManager.InsertAsync(CreateBackup(product, logInfo))
                .ContinueWith(x =>
                {
                    // A faulted insert is logged and turned into false here.
                    if (x.Status == TaskStatus.RanToCompletion)
                    {
                        return true;
                    }
                    // A canceled insert falls through to false without a log entry.
                    if (x.IsFaulted)
                    {
                        _logger?.LogError(x.Exception.GetBaseException(), x.Exception.GetBaseException().Message);
                    }

                    return false;
                });
            }
            catch (Exception ex)
            {
                var msgLog = ex.Message + "\n" + ex.StackTrace;
                Debug.WriteLine(msgLog);
                _logger?.LogError(msgLog);
                return false;
            }
        }


        public async Task<List<ProductBackup_row>> Query(IProductBackupManager dbManager, long productId = 0, int pageIndex = 1, int pageSize = 100, ILogger _logger = null)
        {
            List<ProductBackup_row> ret = new List<ProductBackup_row>();
            try
            {
                // Zero or negative ids skip the query and return an empty list. The id is matched
                // against ProductRowId, not ProductId.
                if (productId > 0)
                {
                    Expression<Func<ProductBackup_row, bool>> predicate = x => x.LogState != LogStateValue_Deleted;
                    predicate = predicate.And(x => x.ProductRowId == productId);

                    if (dbManager == null)
                    {
                        // The manager is looked up by name only when none is passed. If that also
                        // yields null, the empty list is returned.
                        dbManager = GlobalManager.Instance.GetManager<IProductBackupManager>("ProductBackupManager");
                    }


                    if (dbManager != null)
                    {
                        await dbManager.GetListAndCountAsync(predicate, x => x.OrderByDescending(y => y.CreationTime), pageIndex, pageSize)
                    .ContinueWith(x =>
                    {
                        // Reading Result rethrows a faulted query, and the await passes it to the
                        // catch below, so a failed query also yields an empty list.
                        var (s, count) = x.Result;
                        if (count > 0)
                        {
                            // The list is still empty here, so inserting at 0 keeps the query's
                            // newest-first order.
                            ret.InsertRange(0, s);
                        }
                    });
                    }
                }
            }
            catch (Exception ex)
            {
                var msgLog = ex.Message + "\n" + ex.StackTrace;
                Debug.WriteLine(msgLog);
                _logger?.LogError(msgLog);
            }

            return ret;
        }
    }
}
