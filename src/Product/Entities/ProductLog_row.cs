using Garretor.Product.Enums;
using Garretor.Entities;

namespace Garretor.Product.Entities
{
    /// <summary>
    /// 配方操作日志
    /// </summary>
    public class ProductLog_row : Entity
    {
        /// <summary>
        /// 相关版本
        /// </summary>
        public long ProductRowId { get; set; }

        public string Log { get; set; }

        /// <summary>
        /// 操作用户
        /// </summary>
        public string User { get; set; }
    }
}
