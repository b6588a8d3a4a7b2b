namespace WELBEZO.Map.Models
{
    using System.Collections.Generic;
    using System.Drawing;
    /// <summary>
    /// 小车
    /// </summary>
    public class Car
    {
        /// <summary>
        /// 编码
        /// </summary>
        public string? Code { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string? Name { get; set; }
        /// <summary>
        /// 前一个站点
        /// </summary>
        public Node? PrevNode { get; set; }
        /// <summary>
        /// 当前站点
        /// </summary>
        public Node? CurrentNode { get; set; }
        /// <summary>
        /// 下一个站点
        /// </summary>
        public Node? NextNode { get; set; }
        /// <summary>
        /// 速度
        /// </summary>
        public double Speed { get; set; }
        /// <summary>
        /// 角度
        /// </summary>
        public double Angle { get; set; }
        /// <summary>
        /// 路径
        /// </summary>
        public IEnumerable<Line>? Path { get; set; }
        /// <summary>
        /// 路径色
        /// </summary>
        public Color PathColor { get; set; }
        /// <summary>
        /// 载体
        /// </summary>
        public Bitmap? Bitmap { get; set; }
        /// <summary>
        /// 中心点
        /// </summary>
        public Point CenterPoint { get; set; }
        /// <summary>
        /// 偏移点
        /// </summary>
        public Point OffsetPoint { get; set; }
    }
}
