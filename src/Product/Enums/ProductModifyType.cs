/*
 * Kinds of product change, stored as ushort, each with a Chinese Description label; NoUse (0)
 * means no operation.
 */
using System.ComponentModel;

namespace Garretor.Product.Enums
{
    public enum ProductModifyType : ushort
    {
        [Description("无操作")]
        NoUse = 0,
        [Description("创建")]
        Create = 1,
        [Description("更新")]
        Update = 2,
        [Description("删除")]
        Delete = 3,
        [Description("重命名")]
        Rename = 4,
    }
}
