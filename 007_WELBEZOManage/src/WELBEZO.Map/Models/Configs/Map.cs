/*
 * Root of a map configuration. It holds the canvas size, a background color as int ARGB, a
 * background image string, and lists of nodes, lines, stocks and tags, any of which may be null.
 */
namespace WELBEZO.Map.Models.Configs
{
    using System.Collections.Generic;
    using System.Drawing;
    public class Map
    {
        public string? MapVersion { get; set; }
        public Size Size { get; set; }
        public int BackColorArgb { get; set; }
        public string? BackImage { get; set; }
        public List<Node>? Nodes { get; set; }
        public List<Line>? Lines { get; set; }
        public List<Stock>? Stocks { get; set; }
        public List<Tag>? Tags { get; set; }
    }
}
