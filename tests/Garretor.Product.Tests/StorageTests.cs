/*
 * Exercises the product storage layer against real SQLite database files. The constructor opens a
 * fresh file through DbHelper, and the tests drive the product, backup, log and description
 * managers through that connection and its repository. Each test reads the stored rows back to
 * check them. Recipe backups are listed newest first and leave out rows with LogState 9, but the
 * per-recipe counts include them. A separate test drives SQLiteHelper directly and checks, through
 * SQLite's connection events, that it closes every connection it opens.
 */
using Garretor.Dispenser;
using Garretor.Product;
using Garretor.Product.Entities;
using Garretor.Product.Helper;
using Garretor.Product.Managers;
using Garretor.Repositories;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Garretor.Product.Tests
{
    /// <summary>
    /// Each test opens a database file of its own, as a caller does, through DbHelper.
    /// </summary>
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name gives every test instance its own file, because xUnit builds a new
        /// instance for each test, so no test sees another's rows.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), $"recipes-{Guid.NewGuid():N}.db");
        private readonly IFreeSql _freeSql;
        private readonly IRepository _repository;

        public StorageTests()
        {
            // The repository below wraps this same IFreeSql, so rows written through either one
            // are visible to the other.
            _freeSql = DbHelper.GetFreeSqlByFileFullName(_file);
            _repository = DbHelper.GetRepository(_freeSql);
        }

        public void Dispose()
        {
            File.Delete(_file);
        }

        [Fact]
        public async Task OpenDatabase_StoresAnEntityAndGivesItBack()
        {
            // The insert returns the stored entity with its generated Id filled in, which the
            // query below filters on.
            var stored = await _repository.InsertAsync(new ProductLog_row { ProductRowId = 7, Log = "created" });

            var (rows, count) = await _repository.GetListAndCountAsync<ProductLog_row>(x => x.Id == stored.Id, x => x.OrderBy(y => y.Id), 1, 10);

            Assert.Equal(1, count);
            Assert.NotEqual(0, stored.Id);
            Assert.Equal("created", rows[0].Log);
            // CreationTime is set on insert, and the value read back must match it exactly.
            Assert.Equal(stored.CreationTime, rows[0].CreationTime);
        }

        [Fact]
        public async Task ProductManager_KeepsCallersIdAndUpdates()
        {
            var manager = new ProductManager(_freeSql, _repository);
            var product = await manager.InsertProductAsync(new Product_row(42) { Name = "Glue", Data = new byte[] { 1, 2 } });

            product.Name = "Glue 2";
            product.Data = new byte[] { 3 };
            product.UpdateTime = new DateTime(2026, 3, 4, 5, 6, 7);
            var changed = await manager.UpdateProductAsync(product);

            // Rows are read straight through FreeSql rather than the manager, so the checks
            // reflect what is actually in the file.
            var row = _freeSql.Select<Product_row>().ToList().Single();
            Assert.Equal(1, changed);
            // The Id given to the Product_row constructor is kept rather than replaced by a
            // generated one.
            Assert.Equal(42, row.Id);
            Assert.Equal("Glue 2", row.Name);
            Assert.Equal(new byte[] { 3 }, row.Data);
            Assert.Equal(product.UpdateTime, row.UpdateTime);
            // Updating name, data and update time leaves LoadTime untouched.
            Assert.Null(row.LoadTime);
        }

        [Fact]
        public async Task SetCurrentProduct_LoadsOneAndUnloadsTheOthers()
        {
            var manager = new ProductManager(_freeSql, _repository);
            await manager.InsertProductAsync(new Product_row(1) { State = 1 });
            await manager.InsertProductAsync(new Product_row(2));
            await manager.InsertProductAsync(new Product_row(3) { State = 9 });

            // Recipe 2 becomes State 1 with the loading user recorded. Recipe 1, previously at
            // State 1, drops to 0, while recipe 3 at State 9 keeps its state and gets no user.
            Assert.True(manager.SetCurrentProductAsync(2, "operator"));

            var rows = _freeSql.Select<Product_row>().ToList().ToDictionary(x => x.Id);
            Assert.Equal(0, rows[1].State);
            Assert.Equal(1, rows[2].State);
            Assert.Equal("operator", rows[2].LoadUserId);
            Assert.NotNull(rows[2].UpdateTime);
            Assert.Equal(9, rows[3].State);
            Assert.Null(rows[3].LoadUserId);
        }

        [Fact]
        public async Task SaveBackup_StoresACopyUnderANewId()
        {
            var manager = new ProductBackupManager(_freeSql, _repository);
            var product = new Product_row(5) { ProductId = "P-5", Data = new byte[] { 1, 2, 3 } };

            Assert.True(await BackupBLL.SaveBackupAsync(manager, product, "before change"));
            Assert.False(await BackupBLL.SaveBackupAsync(null, product));
            // CreateBackup copies the Data array instead of sharing the product's reference, so
            // later edits to the product don't alter the backup.
            Assert.NotSame(product.Data, BackupBLL.CreateBackup(product).Data);

            var backup = _freeSql.Select<ProductBackup_row>().ToList().Single();
            // The backup gets an Id of its own, and the product's Id 5 moves to ProductRowId.
            Assert.NotEqual(5, backup.Id);
            Assert.Equal(5, backup.ProductRowId);
            Assert.Equal("P-5", backup.ProductId);
            Assert.Equal("before change", backup.BackupLog);
            Assert.Equal(new byte[] { 1, 2, 3 }, backup.Data);
        }

        private async Task<ProductBackupManager> BackupsOfTwoRecipes()
        {
            var manager = new ProductBackupManager(_freeSql, _repository);
            // Recipe 1 gets four backups, one of them marked deleted with LogState 9, and recipe 2
            // gets one. Ids rise in insertion order, which sets the newest-first order the tests
            // expect.
            foreach (var (recipe, log, state) in new[] { (1L, "first", 0), (1L, "deleted", 9), (1L, "second", 0), (1L, "third", 0), (2L, "other", 0) })
            {
                await manager.InsertAsync(new ProductBackup_row { ProductRowId = recipe, BackupLog = log, LogState = state });
            }
            return manager;
        }

        [Fact]
        public async Task Query_ListsARecipesBackupsNewestFirst()
        {
            var manager = await BackupsOfTwoRecipes();
            var bll = new BackupBLL();

            var all = await bll.Query(manager, 1);
            // With page 2 and size 2, the visible list third, second, first skips two entries and
            // leaves only first.
            var secondPage = await bll.Query(manager, 1, 2, 2);
            GlobalManager.Instance.RegisterManager("ProductBackupManager", manager);
            var registered = await bll.Query(null, 1);

            Assert.Equal(new[] { "third", "second", "first" }, all.Select(x => x.BackupLog));
            Assert.Equal(new[] { "first" }, secondPage.Select(x => x.BackupLog));
            Assert.Equal(all.Select(x => x.Id), registered.Select(x => x.Id));
            // Recipe 0 has no backups, so the result is empty rather than null.
            Assert.Empty(await bll.Query(manager, 0));
        }

        [Fact]
        public async Task GetCountById_CountsEveryBackupOfEachRecipe()
        {
            var manager = await BackupsOfTwoRecipes();

            // Unlike Query, the counts include the deleted row, which gives recipe 1 a count of 4
            // instead of 3.
            var counts = (await manager.GetCountByIdAsync()).ToDictionary(x => x.Id, x => x.Count);

            Assert.Equal(2, counts.Count);
            Assert.Equal(4, counts[1]);
            Assert.Equal(1, counts[2]);
        }

        [Fact]
        public async Task ProductLogManager_StoresAndListsLogs()
        {
            var manager = new ProductLogManager(_repository);
            await manager.InsertAsync(new ProductLog_row { ProductRowId = 3, Log = "renamed", User = "admin" });

            var (logs, count) = await manager.GetListAndCountAsync(x => x.ProductRowId == 3, x => x.OrderBy(y => y.Id), 1, 10);

            Assert.Equal(1, count);
            Assert.Equal("renamed", logs[0].Log);
            Assert.Equal("admin", logs[0].User);
        }

        [Fact]
        public async Task ProductDescribeManager_StoresAndListsDescriptions()
        {
            var manager = new ProductDescribeManager(_repository);
            await manager.InsertAsync(new ProductDescribe_row { FieldName = "Data", Address = 2.03f, Type = "bool", Description = "Valve" });

            var (describes, count) = await manager.GetListAndCountAsync(x => x.FieldName == "Data", x => x.OrderBy(y => y.Address), 1, 10);

            Assert.Equal(1, count);
            Assert.Equal(2.03f, describes[0].Address);
            Assert.Equal("Valve", describes[0].Description);
        }

        [Fact]
        public void SQLiteHelper_RunsSqlWithParametersAndReadsRowsBack()
        {
            var dbName = $"ProductLog-{Guid.NewGuid():N}.db";
            var helper = new SQLiteHelper(dbName);
            var open = new HashSet<object>();
            SQLiteConnectionEventHandler onChanged = (sender, e) =>
            {
                // Changed is a static event raised for every SQLiteConnection in the process.
                // Opens are therefore only recorded when the connection string names this test's
                // file, and Remove on an untracked sender does nothing.
                if (e.EventType == SQLiteConnectionEventType.Opened && ((SQLiteConnection)sender).ConnectionString.Contains(dbName))
                {
                    open.Add(sender);
                }
                else if (e.EventType == SQLiteConnectionEventType.Closed)
                {
                    open.Remove(sender);
                }
            };
            SQLiteConnection.Changed += onChanged;
            try
            {
                helper.ExecuteSql("CREATE TABLE Log (Text TEXT)");
                // The text contains an apostrophe, so the insert only succeeds if the value is
                // bound as a parameter. ExecuteSql returns the affected row count, which is 1
                // here.
                Assert.Equal(1, helper.ExecuteSql("INSERT INTO Log (Text) VALUES (@text)", new SQLiteParameter("@text", "it's loaded")));

                using (var reader = helper.ExecuteReader("SELECT Text FROM Log"))
                {
                    Assert.True(reader.Read());
                    Assert.Equal("it's loaded", reader.GetString(0));
                }
                // Assert.Throws requires the exact type Exception, not a subclass, so SQLiteHelper
                // must raise a plain Exception for the missing table.
                Assert.Throws<Exception>(() => helper.ExecuteReader("SELECT Text FROM Missing"));
                // The bare database name resolves against the current directory, which is where
                // the file is created.
                Assert.True(File.Exists(Path.Combine(Environment.CurrentDirectory, dbName)));
                // Empty means every connection opened for this file was closed, including the one
                // behind the disposed reader and the one from the failed query.
                Assert.Empty(open);
            }
            finally
            {
                // Running in finally detaches the static handler and removes the file even when an
                // assertion fails, so other tests are not affected.
                SQLiteConnection.Changed -= onChanged;
                File.Delete(Path.Combine(Environment.CurrentDirectory, dbName));
            }
        }
    }
}
