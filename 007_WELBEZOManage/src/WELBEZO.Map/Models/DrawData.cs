using System.Drawing;
namespace WELBEZO.Map.Models
{
    /// <summary>
    /// Bundles the current point, scaling factor, display size and the editor and erasure flags
    /// used while drawing.
    /// </summary>
    public class DrawData
    {
        /// <summary>
        /// 当前点
        /// </summary>
        public Point CurrentPoint { get; set; }
        /// <summary>
        /// 缩放比例
        /// </summary>
        public double Scaling { get; set; }
        /// <summary>
        /// 显示控件大小
        /// </summary>
        public Size ShowSize { get; set; }
        /// <summary>
        /// 编辑模式
        /// </summary>
        public Boolean EditorMode { get; set; }
        /// <summary>
        /// 是否为擦除状态
        /// </summary>
        public Boolean Erasure { get; set; }
    }
}
