/*
 * Carries a product's Id, ProductId, Name, Remark, Data and VersionSequenceNumber, and converts to
 * and from Product_row by reflection, matching properties by name and exact type.
 */
using System.Reflection;

namespace Garretor.Product.Entities
{
    public class ProductInfo
    {
        public long Id { get; set; }
        public string ProductId { get; set; }
        public string Name { get; set; }
        public string Remark { get; set; }
        public byte[] Data { get; set; }
        public int VersionSequenceNumber { get; set; }

        public ProductInfo()
        {
        }

        /// <summary>
        /// A null parent gives an object with every property at its default.
        /// </summary>
        public ProductInfo(Product_row parent)
        {
            if (parent != null)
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

        /// <summary>
        /// Fills a fresh Product_row; its properties absent here, such as Sort, State and the user
        /// and time fields, keep their constructor defaults, while null values here are written
        /// through.
        /// </summary>
        public Product_row ToProduct_row()
        {
            Product_row product = new Product_row();
            var parentPropertys = product.GetType().GetProperties();
            foreach (var oP in parentPropertys)
            {
                if (oP.CanWrite == false) continue;
                var nP = this.GetType().GetProperty(oP.Name, oP.PropertyType);
                if (nP != null)
                {
                    var oV = nP.GetValue(this);
                    oP.SetValue(product, oV);
                }
            }
            return product;
        }

        /// <summary>
        /// Overwrites the matching properties of an existing row in place, nulls included, and
        /// leaves its other properties, such as State, Sort and the time fields, unchanged.
        /// </summary>
        public void ToProduct_row(Product_row parent)
        {
            var parentPropertys = parent.GetType().GetProperties();
            foreach (var oP in parentPropertys)
            {
                if (oP.CanWrite == false) continue;
                var nP = this.GetType().GetProperty(oP.Name, oP.PropertyType);
                if (nP != null)
                {
                    var oV = nP.GetValue(this);
                    oP.SetValue(parent, oV);
                }
            }
        }
    }
}
