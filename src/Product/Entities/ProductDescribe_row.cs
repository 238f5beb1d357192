/*
 * Describes one field inside a product's Data block by name, address, type and description.
 */
using System;
using Garretor.Entities;

namespace Garretor.Product.Entities
{
    /// <summary>
    /// 配方数据描述，仅用于描述数据,描述一个字段的数据含义
    /// </summary>
    public class ProductDescribe_row : Entity
    {
        public string FieldName { get; set; }

        /// <summary>
        /// Read as byte.bit; see GetValueFromByteArray.
        /// </summary>
        public float Address { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
    }
}
