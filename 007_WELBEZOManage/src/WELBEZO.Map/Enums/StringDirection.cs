/*
 * Directions for drawing a tag's text. Values start at 1, so a zero value names no member.
 */
namespace WELBEZO.Map.Enums
{
    /// <summary>
    /// 字符串方向
    /// </summary>
    public enum StringDirection
    {
        [System.ComponentModel.Description("水平")]
        Horizontal = 1,
        [System.ComponentModel.Description("垂直")]
        Vertical = 2,
    }
}
