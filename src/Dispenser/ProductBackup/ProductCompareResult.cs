/*
 * Pairs one product description row with the old and new text of that field. The view form
 * flattens the pair for display. Its constructor first copies each public property of the passed
 * result whose name and type match a writable property here, skipping null values. It then copies
 * address, type, field name and description out of the row.
 */
using Garretor.Product.Entities;
using System;
using System.Reflection;

namespace Garretor.Dispenser.ProductBackup
{
    public class ProductCompareResult
    {
        public ProductDescribe_row Item { get; set; }
        public string OldValue { get;  set; }
        public string NewValue { get; set; }
        /// <summary>
        /// Ordinal string comparison, so two null values count as the same.
        /// </summary>
        public bool IsSame { get { return OldValue == NewValue; } }
    }

    public class ProductCompareResultView : ProductCompareResult
    {
        public int SN { get; set; }
        public string FieldName { get; set; }
        public float Address { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }

        public ProductCompareResultView(ProductCompareResult parent) {

            PropertyInfo[] pis = parent.GetType().GetProperties();
            foreach (PropertyInfo item in pis)
            {
                PropertyInfo destProp = this.GetType().GetProperty(item.Name, item.PropertyType);
                object sourceValue = item.GetValue(parent);
                if (destProp != null && sourceValue != null && destProp.CanWrite)
                {
                    destProp.SetValue(this, sourceValue);
                }
            }

            // Item must be non-null here, since its fields are read without a check.
            this.Address = parent.Item.Address;
            this.Type= parent.Item.Type;
            this.FieldName= parent.Item.FieldName;
            this.Description= parent.Item.Description;

        }
    }
}
