/*
 * Creates the FreeSql and repository objects for a SQLite database file. GetFreeSqlByFileFullName
 * builds a FreeSql instance from the file name. GetRepository wraps such an instance in a
 * FreeSqlRepository with a snowflake id generator. Both methods log and return null when
 * construction throws, so callers must check the result before use.
 */
using Garretor.Dispenser;
using Garretor.Logging;
using Garretor.Product.Entities;
using Garretor.Repositories;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;

namespace Garretor.Product.Helper
{
    public static class DbHelper
    {
        public static IFreeSql GetFreeSqlByFileFullName(string dbFilename, ILogger _logger = null)
        {
            IFreeSql freeSql = null;
            try
            {
                // The file name goes into the connection string unquoted, as the Data Source
                // value.
                freeSql = new FreeSql.FreeSqlBuilder()
                    .UseConnectionString(FreeSql.DataType.Sqlite,
                    "Data Source=" + dbFilename + ";")
                    .Build();
            }
            catch (Exception ex)
            {
                var msgLog = ex.Message + "\n" + ex.StackTrace;
                Debug.WriteLine(msgLog);
                _logger?.LogError(msgLog);
            }
            return freeSql;
        }

        public static IRepository GetRepository(IFreeSql freeSql, ILogger _logger = null)
        {
            IRepository repository = null;
            try
            {
                Garretor.Distributed.ID.IIDGenerator<long> idgenerator = new Garretor.Distributed.ID.SnowFlakeIDGenerator(0, 0, 1, 2, 41, 1612227600000);
                // The repository gets its own logger from the shared factory; the passed logger is
                // used only for errors here.
                var logger = LoggerFactory.Instance.CreateLogger<Garretor.Repositories.FreeSqlRepository>();
                repository = new Garretor.Repositories.FreeSqlRepository(freeSql, idgenerator, logger);//仓储
            }
            catch (Exception ex)
            {
                var msgLog = ex.Message + "\n" + ex.StackTrace;
                Debug.WriteLine(msgLog);
                _logger?.LogError(msgLog);
            }

            return repository;
        }

    }
}
