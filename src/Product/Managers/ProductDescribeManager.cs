/*
 * Gives product description rows the SQLite manager behavior of its base class, and keeps the
 * repository it was built with in a public property for direct use.
 */
using FreeSql;
using Garretor.Product.Entities;
using Garretor.Repositories;
using Microsoft.Extensions.Logging;
using System.Data.Common;
using Garretor.Dispenser;
using Garretor.Dispenser.Managers.SQLiteManagers;

namespace Garretor.Product.Managers
{
    /// <summary>
    /// 产品描述管理器
    /// </summary>
    public class ProductDescribeManager : SQLiteManager<ProductDescribe_row>, IProductDescribeManager
    {

        public IRepository _repository { get; private set; }
        public ProductDescribeManager(IRepository repository) : base(repository)
        {
            this._repository = repository;
        }

    }
}
