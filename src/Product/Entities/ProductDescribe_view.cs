/*
 * Describe row with an SN for numbered display. ReadDescribeFromFile fills it through the
 * parameterless constructor; the other constructor copies every non-null parent property whose
 * name and exact type match, so parent nulls leave this object's defaults.
 */
using Garretor.Entities;
using System.Reflection;

namespace Garretor.Product.Entities
{
    /// <summary>
    /// 配方数据描述，仅用于描述数据,描述一个字段的数据含义
    /// </summary>
    public class ProductDescribe_view : ProductDescribe_row
    {
        public int SN { get; set; }

        public ProductDescribe_view()
        {
        }

        public ProductDescribe_view(ProductDescribe_row parent)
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
