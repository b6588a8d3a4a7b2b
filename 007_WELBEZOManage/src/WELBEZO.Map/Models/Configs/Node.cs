/*
 * Flat settings for one map node. It holds position, size and shape, colors as int ARGB values,
 * and code and text with their fonts kept as strings. It also has turn, speed and visibility
 * flags.
 */
namespace WELBEZO.Map.Models.Configs
{
    using WELBEZO.Map.Enums;
    using System.Drawing;
    public class Node
    {
        public string? Name { get; set; }
        public Point Point { get; set; }
        public Size Size { get; set; }
        public ShapeType ShapeType { get; set; }
        public int BackColorArgb { get; set; }
        public int BorderWidth { get; set; }
        public int BorderColorArgb { get; set; }
        public int CodeColorArgb { get; set; }
        /// <summary>
        /// The font is stored as text rather than a Font object, so this model holds only simple
        /// values.
        /// </summary>
        public string? CodeFontString { get; set; }
        public string? Code { get; set; }
        public int TextColorArgb { get; set; }
        public string? TextFontString { get; set; }
        public string? Text { get; set; }
        public bool Turn { get; set; }
        public double Speed { get; set; }
        public bool Visible { get; set; }
    }
}
