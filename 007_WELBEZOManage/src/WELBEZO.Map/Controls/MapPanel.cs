/*
 * A WinForms panel that draws a map and the nodes, lines, stocks and tags on it, and handles click
 * selection. Elements added through Add have their RefreshParent event wired to Invalidate, so a
 * change inside an element repaints the whole panel. OnPaint builds one DrawData from
 * CurrentPoint, Scaling and half the client size and passes it to every element, so all of them
 * share one map-to-screen transform. Line hit-testing in OnMouseClick reads each line's ScalePath,
 * which only exists once that line has been painted.
 */
using WELBEZO.Map.Models;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace WELBEZO.Map.Controls
{
    /// <summary>
    /// 地图面板
    /// </summary>
    public class MapPanel : Panel
    {
        #region 字段

        /// <summary>
        /// 地图背景颜色
        /// </summary>
        public Color MapBackColorValue = Color.White;
        /// <summary>
        /// 地图尺寸
        /// </summary>
        public Size MapSizeValue = new Size(800, 600);

        #endregion

        #region 构造函数
        /// <summary>
        /// 地图面板
        /// </summary>
        public MapPanel()
        {
            // Double buffering paints off-screen first, so the full repaint triggered by every
            // Invalidate does not flicker.
            this.DoubleBuffered = true;
            // Field initialisers run before this body, so the view starts centred on the default
            // map: 800x600 gives (400, 300); a later MapSize change does not move it.
            this.CurrentPoint = new Point(this.MapSizeValue.Width / 2, this.MapSizeValue.Height / 2);
        }
        #endregion

        #region 属性

        /// <summary>
        /// 节点集合
        /// </summary>
        public List<Node> Nodes { get; } = new List<Node>();
        /// <summary>
        /// 路径集合
        /// </summary>
        public List<Line> Lines { get; } = new List<Line>();
        /// <summary>
        /// 库位集合
        /// </summary>
        public List<Stock> Stocks { get; } = new List<Stock>();
        /// <summary>
        /// 标签集合
        /// </summary>
        public List<WELBEZO.Map.Tag> Tags { get; } = new List<WELBEZO.Map.Tag>();
        /// <summary>
        /// 缩放比例
        /// </summary>
        public double Scaling { get; set; } = 1;
        /// <summary>
        /// 面板中心对应的地图坐标
        /// </summary>
        public Point CurrentPoint { get; set; }
        /// <summary>
        /// 编辑模式
        /// </summary>
        public bool EditorMode { get; set; }
        /// <summary>
        /// 地图背景颜色
        /// </summary>
        public Color MapBackColor
        {
            // Writing MapBackColorValue directly skips this Invalidate and shows only on the next
            // repaint.
            get { return this.MapBackColorValue; }
            set { this.MapBackColorValue = value; this.Invalidate(); }
        }
        /// <summary>
        /// 地图尺寸
        /// </summary>
        public Size MapSize
        {
            get { return this.MapSizeValue; }
            set { this.MapSizeValue = value; this.Invalidate(); }
        }

        #endregion

        #region 功能方法
        /// <summary>
        /// 添加节点
        /// </summary>
        public void Add(Node node)
        {
            this.Nodes.Add(node);
            // Only elements added through these methods repaint the panel when they call
            // Refresh(); items put straight into the public lists are drawn but not hooked up.
            node.RefreshParent += this.Invalidate;
        }
        /// <summary>
        /// 添加路径
        /// </summary>
        public void Add(Line line)
        {
            this.Lines.Add(line);
            line.RefreshParent += this.Invalidate;
        }
        /// <summary>
        /// 添加库位
        /// </summary>
        public void Add(Stock stock)
        {
            this.Stocks.Add(stock);
            stock.RefreshParent += this.Invalidate;
        }
        /// <summary>
        /// 添加标签
        /// </summary>
        public void Add(WELBEZO.Map.Tag tag)
        {
            this.Tags.Add(tag);
            tag.RefreshParent += this.Invalidate;
        }
        /// <summary>
        /// 绘制地图与元素
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // ShowSize is half the client area, so CurrentPoint lands in the panel centre.
            DrawData d = new DrawData
            {
                CurrentPoint = this.CurrentPoint,
                Scaling = this.Scaling,
                ShowSize = new Size(this.ClientSize.Width / 2, this.ClientSize.Height / 2),
                EditorMode = this.EditorMode
            };
            // Screen = (map - CurrentPoint) * Scaling + ShowSize; e.g. CurrentPoint (400,300),
            // Scaling 2, client 800x600 gives a map rectangle at (-400,-300) sized 1600x1200.
            Rectangle map = new Rectangle((int)(-d.CurrentPoint.X * d.Scaling) + d.ShowSize.Width, (int)(-d.CurrentPoint.Y * d.Scaling) + d.ShowSize.Height, (int)(this.MapSize.Width * d.Scaling), (int)(this.MapSize.Height * d.Scaling));
            using SolidBrush mapBrush = new SolidBrush(this.MapBackColor);
            e.Graphics.FillRectangle(mapBrush, map);
            // Drawing order sets stacking: lines at the bottom, then stocks, tags, and nodes on
            // top.
            this.Lines.ForEach(l => l.Refresh(e.Graphics, d));
            this.Stocks.ForEach(s => s.Refresh(e.Graphics, d));
            this.Tags.ForEach(t => t.Refresh(e.Graphics, d));
            this.Nodes.ForEach(n => n.Refresh(e.Graphics, d));
        }
        /// <summary>
        /// 点击选中元素（其余取消选中）并触发其点击事件
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            Point p = e.Location;
            // Hit-testing runs top layer first (nodes, tags, stocks, lines), and LastOrDefault
            // picks the last-added match, which is also the one drawn last within its list; hidden
            // items only count in editor mode.
            Node node = this.Nodes.LastOrDefault(n => (this.EditorMode || n.Visible) && n.ScaleRectangle.Contains(p));
            WELBEZO.Map.Tag tag = node == null ? this.Tags.LastOrDefault(t => (this.EditorMode || t.Visible) && t.ScaleRectangle.Contains(p)) : null;
            Stock stock = node == null && tag == null ? this.Stocks.LastOrDefault(s => (this.EditorMode || s.Visible) && s.ScaleRectangle.Contains(p)) : null;
            // Lines are tested only if nothing else was hit, and by stroke outline rather than a
            // rectangle.
            Line line = node == null && tag == null && stock == null ? this.Lines.LastOrDefault(l =>
            {
                // A line that has never been painted has no ScalePath and cannot be hit.
                if (!(this.EditorMode || l.Visible) || l.ScalePath == null) { return false; }
                using Pen pen = new Pen(Color.Black, (float)((Line.PathWidth + l.BorderWidth * 2) * this.Scaling + 4));
                // The pen is the drawn width plus 4 px of slack: PathWidth 6, border 1, Scaling 1
                // gives a 12 px wide hit band.
                return l.ScalePath.IsOutlineVisible(p, pen);
            }) : null;
            // Every element's IsSelect is rewritten, so a click on empty space clears the whole
            // selection.
            this.Nodes.ForEach(n => n.IsSelect = n == node);
            this.Tags.ForEach(t => t.IsSelect = t == tag);
            this.Stocks.ForEach(s => s.IsSelect = s == stock);
            this.Lines.ForEach(l => l.IsSelect = l == line);
            // At most one of these four is non-null, so at most one Click event fires.
            node?.MouseClick(node);
            tag?.MouseClick(tag);
            stock?.MouseClick(stock);
            line?.MouseClick(line);
            // Repaint so the selection outline moves to the newly selected element.
            this.Invalidate();
            base.OnMouseClick(e);
        }
        #endregion
    }
}
