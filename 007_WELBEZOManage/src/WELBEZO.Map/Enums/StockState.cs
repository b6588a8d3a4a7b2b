/*
 * Container states of a storage slot. Nothing is 0, so an unset StockState reads as Nothing.
 */
namespace WELBEZO.Map.Enums
{
    using System.ComponentModel;
    /// <summary>
    /// 储位状态
    /// </summary>
    public enum StockState
    {
        [Description("无容器")]
        Nothing = 0,
        [Description("空容器")]
        Empty = 1,
        [Description("满容器")]
        Full = 2,
    }
}
