/*
 * Display form of a backup row that adds SN, BackupUserName and Log. The constructor copies each
 * non-null parent property that this type has with the same name and exact type, so a null parent
 * value leaves the default here.
 */
using Garretor.Entities;
using System.Reflection;

namespace Garretor.Product.Entities
{
    public class ProductBackup_view : ProductBackup_row
    {
        public int SN { get; set; }
        public string BackupUserName { get; set; }
        public string Log { get; set; }

        public ProductBackup_view(ProductBackup_row parent)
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
