/*
 * Display form of a product row that adds SN, BackupCount and StateName. The constructor copies
 * each non-null parent property found here with the same name and exact type; a null parent
 * throws.
 */
using Garretor.Entities;
using System.Reflection;

namespace Garretor.Product.Entities
{
    public class Product_view : Product_row
    {
        public int SN { get; set; }
        public int BackupCount { get; set; }
        public string StateName { get; set; }

        public Product_view(Product_row parent)
        {
            var parentPropertys = parent.GetType().GetProperties();
            foreach (var oP in parentPropertys)
            {
                var nP = this.GetType().GetProperty(oP.Name, oP.PropertyType);
                var oV = oP.GetValue(parent);
                if (nP != null && oV != null && nP.CanWrite)
                {
                    nP.SetValue(this, oV);
                }
            }
        }
    }
}
