/*
 * Shape choices for drawn map items. Values start at 1, so a default of zero matches no member.
 */
namespace WELBEZO.Map.Enums
{
    using System.ComponentModel;
    /// <summary>
    /// 形状类型
    /// </summary>
    public enum ShapeType
    {
        [Description("圆形")]
        Circle = 1,
        [Description("方形")]
        Rectangle = 2,
    }
}
