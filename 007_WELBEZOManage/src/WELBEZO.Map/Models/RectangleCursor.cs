namespace WELBEZO.Map.Models
{
    using System.Drawing;
    using System.Windows.Forms;
    /// <summary>
    /// 光标矩形
    /// </summary>
    public class RectangleCursor
    {
        /// <summary>
        /// 矩形
        /// </summary>
        public Rectangle Rectangle = new Rectangle();
        /// <summary>
        /// 鼠标指针
        /// </summary>
        public Cursor Cursor = Cursors.Default;
    }
}
