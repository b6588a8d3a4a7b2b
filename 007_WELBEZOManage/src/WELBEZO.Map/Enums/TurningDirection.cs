/*
 * Turn directions for a line. Nothing is 0, so an unset TurningDirection means no turn.
 */
namespace WELBEZO.Map.Enums
{
    using System.ComponentModel;
    /// <summary>
    /// 转向
    /// </summary>
    public enum TurningDirection
    {
        [Description("无")]
        Nothing = 0,
        [Description("顺时针")]
        Clockwise = 1,
        [Description("逆时针")]
        Anticlockwise = 2,
    }
}
