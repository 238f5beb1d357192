/*
 * Stored product record: identity, ProductId, name, remark and the raw Data block that
 * ProductDescribe_row entries read, plus sort order, state, the user ids and times of update,
 * delete and load, and a version number.
 */
using System;
using Garretor.Entities;
using Garretor.Product.Enums;

namespace Garretor.Product.Entities
{
    /// <summary>
    /// 项
    /// </summary>
    public class Product_row : Entity
    {
        /// <summary>
        /// The Id is marked DisableIdGeneration; the Id constructor hands a value to the base
        /// Entity.
        /// </summary>
        [DisableIdGeneration]
        public override long Id { get; set; }
        /// <summary>
        ///商品编号
        /// </summary>
        public string ProductId { get; set; }

        /// <summary>
        /// 配方名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 配方备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 配方数据
        /// </summary>
        public byte[] Data { get; set; }

        public int Sort { get; set; }
        public int State { get; set; }
        public string CreateUserId { get; set; }
        public DateTime? UpdateTime { get; set; }
        public string UpdateUserId { get; set; }
        public DateTime? DeleteTime { get; set; }
        public string DeleteUserId { get; set; }
        public DateTime? LoadTime { get; set; }
        public string LoadUserId { get; set; }
        /// <summary>
        /// New rows start at version 1.
        /// </summary>
        public int VersionSequenceNumber { get; set; } = 1;

        public Product_row() { }

        public Product_row(long Id):base(Id)
        {
        }
    }
}
