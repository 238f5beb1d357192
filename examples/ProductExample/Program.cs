/*
 * Walks recipes through the library end to end against the SQLite file named by the first
 * argument. It inserts two recipes, makes the first current and backs it up. It then changes two
 * of its data bytes, updates it and backs it up again. It lists that recipe's backups and the
 * backup count of each recipe. Last, it compares the old and new data bytes, using descriptions
 * from the optional second argument or, without one, items made from the bytes that differ.
 */
using Garretor.Dispenser;
using Garretor.Product;
using Garretor.Product.Entities;
using Garretor.Product.Helper;
using Garretor.Product.Managers;
using System;
using System.Collections.Generic;
using System.Linq;

// Usage: ProductExample <database file> [description file]
var freeSql = DbHelper.GetFreeSqlByFileFullName(args[0]);
var repository = DbHelper.GetRepository(freeSql);
var productManager = new ProductManager(freeSql, repository);
var backupManager = new ProductBackupManager(freeSql, repository);
// The name is the key GlobalManager.GetManager looks it up by; the BackupBLL created for the query
// further down is handed no manager.
GlobalManager.Instance.RegisterManager("ProductBackupManager", backupManager);

// The second recipe's Id is the first plus one millisecond.
long firstId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
var first = await productManager.InsertProductAsync(new Product_row(firstId) { ProductId = "P-1", Name = "Glue A", Data = new byte[] { 1, 0, 0, 0, 5, 0, 7, 8 } });
var second = await productManager.InsertProductAsync(new Product_row(firstId + 1) { ProductId = "P-2", Name = "Glue B", Data = new byte[8] });
Console.WriteLine($"Inserted recipes {first.Id} and {second.Id}, created {first.CreationTime:O}");

Console.WriteLine($"SetCurrentProductAsync({first.Id}): {productManager.SetCurrentProductAsync(first.Id, "operator")}");
Console.WriteLine($"First backup saved: {await BackupBLL.SaveBackupAsync(backupManager, first, "before change")}");

// A copy, not the same array: without Clone the edits below would change before too, and the final
// comparison would find no difference.
var before = (byte[])first.Data.Clone();
first.Data[0] = 2;
first.Data[6] = 9;
first.VersionSequenceNumber++;
Console.WriteLine($"UpdateProductAsync changed {await productManager.UpdateProductAsync(first)} row(s)");
Console.WriteLine($"Second backup saved: {await BackupBLL.SaveBackupAsync(backupManager, first, "after change")}");

foreach (var backup in await new BackupBLL().Query(null, first.Id))
{
    Console.WriteLine($"Backup {backup.Id} of recipe {backup.ProductRowId} at {backup.CreationTime:O}: {backup.BackupLog}");
}
foreach (var count in await backupManager.GetCountByIdAsync())
{
    Console.WriteLine($"Recipe {count.Id} has {count.Count} backup(s)");
}

// Null stays null when no description file is given, and Compare then builds its items from the
// bytes that differ (bytes 0 and 6 here, 1 to 2 and 7 to 9).
List<ProductDescribe_row> describes = null;
if (args.Length > 1)
{
    var errLines = new List<string>();
    // Lines that cannot be read are collected in errLines and the rest are still returned.
    describes = ProductCompareHelper.ReadDescribeFromFile(args[1], errLines).Cast<ProductDescribe_row>().ToList();
    Console.WriteLine($"Read {describes.Count} description(s), {errLines.Count} line(s) not read");
}
foreach (var result in ProductCompareHelper.Compare(describes, before, first.Data))
{
    Console.WriteLine($"{result.Item.Description} ({result.Item.Type} at {result.Item.Address}): {result.OldValue} -> {result.NewValue}{(result.IsSame ? "" : " changed")}");
}
