/*
 * Flat settings for one line on the map. Colors are kept as int ARGB values, and endpoints are
 * identified by node name and code rather than object references. It also holds movement values
 * such as turning direction and radius, speed, angle and stop time.
 */
namespace WELBEZO.Map.Models.Configs
{
    using WELBEZO.Map.Enums;
    public class Line
    {
        public string? Name { get; set; }
        public int BackColorArgb { get; set; }
        public int BorderWidth { get; set; }
        public int BorderColorArgb { get; set; }
        /// <summary>
        /// The start and end nodes are referred to by name and code strings, so they must match the
        /// values on the Node entries.
        /// </summary>
        public string? StartNodeName { get; set; }
        public string? StartNodeCode { get; set; }
        public string? EndNodeName { get; set; }
        public string? EndNodeCode { get; set; }
        public bool Single { get; set; }
        public TurningDirection TurningDirection { get; set; }
        public int TurningRadius { get; set; }
        public int Speed { get; set; }
        public int Angle { get; set; }
        public int StopTime { get; set; }
        public bool Visible { get; set; }
    }
}
