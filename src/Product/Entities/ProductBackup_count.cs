/*
 * Pairs an Id with a Count, as GetCountByIdAsync returns them.
 */
namespace Garretor.Product.Entities
{
    public class ProductBackup_count
    {
        public long Id { get; set; }

        public int Count { get; set; }
    }
}
