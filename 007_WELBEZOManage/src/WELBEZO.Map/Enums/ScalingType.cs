/*
 * Scaling modes, each with Description text for display. Values start at 1, so zero names no
 * member.
 */
namespace WELBEZO.Map.Enums
{
    using System.ComponentModel;
    public enum ScalingType
    {
        [Description("最小")]
        Min = 1,
        [Description("最大")]
        Max = 2,
        [Description("正常")]
        Normal = 3,
        [Description("自适应")]
        Adapt = 4,
    }
}
