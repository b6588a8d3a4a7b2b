namespace WELBEZO.Map.Enums
{
    using System.ComponentModel;
    /// <summary>
    /// 方向
    /// </summary>
    public enum Directions
    {
        /// <summary>
        /// Line1 to Line4 run clockwise from up, as their Description texts show.
        /// </summary>
        [Description("上")]
        Line1 = 1,
        [Description("右")]
        Line2 = 2,
        [Description("下")]
        Line3 = 3,
        [Description("左")]
        Line4 = 4,
    }
}
