/*
 * Models one map node as public backing fields wrapped by properties, and draws it onto a Graphics
 * surface at the view's scale and offset. Most setters raise their change event before storing the
 * new value, so handlers still read the old one. Point and Size always raise the coordinate
 * difference, and Focus stores first and raises Enter only when focus is gained. Drawing starts at
 * Refresh(Graphics, DrawData), which sets the compositing mode and calls Paint. Paint computes and
 * caches the screen rectangle, fills the shape, writes text and code, and ends in PaintBorder,
 * which draws the resize handles and saves their areas in RectangleCursors.
 */
using WELBEZO.Map.Enums;
using WELBEZO.Map.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WELBEZO.Map
{
    /// <summary>
    /// 节点
    /// </summary>
    public class Node
    {
        #region 字段

        /// <summary>
        /// 矩形框光标集合
        /// </summary>
        public readonly List<RectangleCursor> RectangleCursors = new List<RectangleCursor>();
        /// <summary>
        /// 编号
        /// </summary>
        public string CodeValue;
        /// <summary>
        /// 显示文字
        /// </summary>
        public string TextValue;
        /// <summary>
        /// 可视化
        /// </summary>
        public bool VisibleValue = true;
        /// <summary>
        /// Backing field for Focus. Unlike the other backing fields it is private, so it changes
        /// only through the Focus setter. Writing any public *Value field directly skips its change
        /// event, and writing SizeValue also skips the minimum of 5 enforced by Size.
        /// </summary>
        private bool FocusValue = false;
        /// <summary>
        /// 坐标
        /// </summary>
        public Point PointValue;
        /// <summary>
        /// 尺寸
        /// </summary>
        public Size SizeValue;
        /// <summary>
        /// 形状
        /// </summary>
        public ShapeType ShapeTypeValue = ShapeType.Circle;
        /// <summary>
        /// 背景颜色
        /// </summary>
        public Color BackColorValue = Color.White;
        /// <summary>
        /// 边框宽度
        /// </summary>
        public int BorderWidthValue = 1;
        /// <summary>
        /// 边框颜色
        /// </summary>
        public Color BorderColorValue = Color.Black;
        /// <summary>
        /// 编号颜色
        /// </summary>
        public Color CodeColorValue = Color.Black;
        /// <summary>
        /// 编号字体
        /// </summary>
        public Font CodeFontValue = new Font("宋体", 20);
        /// <summary>
        /// 显示文字颜色
        /// </summary>
        public Color TextColorValue = Color.Black;
        /// <summary>
        /// 显示文字字体
        /// </summary>
        public Font TextFontValue = new Font("宋体", 10);
        /// <summary>
        /// 转向
        /// </summary>
        public bool TurnValue = false;
        /// <summary>
        /// 车速
        /// </summary>
        public double SpeedValue = 0;

        #endregion

        #region 构造函数
        /// <summary>
        /// 节点
        /// </summary>
        public Node()
        {
            // Creates exactly eight handle entries because PaintBorder writes indexes 0 to 7
            // without checking the count. The list reference is readonly but its contents are not,
            // and removing an entry would make drawing a selected node throw.
            for (int i = 0; i < 8; i++)
            {
                this.RectangleCursors.Add(new RectangleCursor());
            }
        }
        #endregion

        #region 属性

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 是否锁住
        /// </summary>
        public bool IsLock { get; set; }
        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelect { get; set; }
        /// <summary>
        /// 缩放后的界面坐标
        /// </summary>
        public Point ScalePoint { get; set; }
        /// <summary>
        /// 缩放后的界面尺寸
        /// </summary>
        public Size ScaleSize { get; set; }
        /// <summary>
        /// 缩放后界面矩形框
        /// </summary>
        public Rectangle ScaleRectangle { get; set; }
        /// <summary>
        /// 可视化
        /// </summary>
        public bool Visible
        {
            get { return this.VisibleValue; }
            set
            {
                if (this.VisibleValue != value)
                {
                    // The event fires before VisibleValue is assigned, so a handler reading
                    // Visible still sees the old value. The guarded setters below follow the same
                    // order, and assigning the current value raises nothing.
                    this.VisibleChanged?.Invoke(value);
                    this.VisibleValue = value;
                }
            }
        }
        /// <summary>
        /// 鼠标获得焦点
        /// </summary>
        public bool Focus
        {
            get { return this.FocusValue; }
            set
            {
                if (this.FocusValue != value)
                {
                    // Unlike the other setters, the value is stored before the event, so an Enter
                    // handler already sees Focus as true. Losing focus stores false without
                    // raising anything.
                    this.FocusValue = value;
                    if (this.FocusValue) { this.Enter?.Invoke(this); }
                }
            }
        }
        /// <summary>
        /// 坐标
        /// </summary>
        public Point Point
        {
            get { return this.PointValue; }
            set
            {
                // Passes the move as a difference rather than the new position: moving from
                // (10,20) to (15,18) raises PointChanged(5, -2). There is no equality check, so
                // assigning the current point still raises (0, 0).
                int valueX = value.X - this.PointValue.X, valueY = value.Y - this.PointValue.Y;
                this.PointChanged?.Invoke(valueX, valueY);
                this.PointValue = value;
            }
        }
        /// <summary>
        /// 尺寸
        /// </summary>
        public Size Size
        {
            get { return this.SizeValue; }
            set
            {
                // Each side is clamped to at least 5 before the difference is taken. Setting (2,
                // 30) on a 10×10 node stores (5, 30) and raises SizeChanged(-5, 20).
                if (value.Width < 5)
                {
                    value.Width = 5;
                }
                if (value.Height < 5)
                {
                    value.Height = 5;
                }
                int width = value.Width - this.SizeValue.Width;
                int height = value.Height - this.SizeValue.Height;
                // Like Point, this raises even when the clamped size equals the current one,
                // passing (0, 0).
                this.SizeChanged?.Invoke(width, height);
                this.SizeValue = value;
            }
        }
        /// <summary>
        /// 形状
        /// </summary>
        public ShapeType ShapeType
        {
            get { return this.ShapeTypeValue; }
            set
            {
                if (this.ShapeTypeValue != value)
                {
                    this.ShapeTypeChanged?.Invoke(value);
                    this.ShapeTypeValue = value;
                }
            }
        }
        /// <summary>
        /// 背景颜色
        /// </summary>
        public Color BackColor
        {
            get { return this.BackColorValue; }
            set
            {
                if (this.BackColorValue != value)
                {
                    this.BackColorChanged?.Invoke(value);
                    this.BackColorValue = value;
                }
            }
        }
        /// <summary>
        /// 边框宽度
        /// </summary>
        public int BorderWidth
        {
            get { return this.BorderWidthValue; }
            set
            {
                if (this.BorderWidthValue != value)
                {
                    this.BorderWidthChanged?.Invoke(value);
                    this.BorderWidthValue = value;
                }
            }
        }
        /// <summary>
        /// 边框颜色
        /// </summary>
        public Color BorderColor
        {
            get { return this.BorderColorValue; }
            set
            {
                if (this.BorderColorValue != value)
                {
                    this.BorderColorChanged?.Invoke(value);
                    this.BorderColorValue = value;
                }
            }
        }
        /// <summary>
        /// 编号颜色
        /// </summary>
        public Color CodeColor
        {
            get { return this.CodeColorValue; }
            set
            {
                if (this.CodeColorValue != value)
                {
                    this.CodeColorChanged?.Invoke(value);
                    this.CodeColorValue = value;
                }
            }
        }
        /// <summary>
        /// 编号字体
        /// </summary>
        public Font CodeFont
        {
            get { return this.CodeFontValue; }
            set
            {
                // Font is a class and this compares references, so assigning a different Font
                // instance with the same name and size still raises CodeFontChanged. The TextFont
                // setter behaves the same way.
                if (this.CodeFontValue != value)
                {
                    this.CodeFontChanged?.Invoke(value);
                    this.CodeFontValue = value;
                }
            }
        }
        /// <summary>
        /// 编号
        /// </summary>
        public string Code
        {
            get { return this.CodeValue; }
            set
            {
                // Strings compare by value here. Null and the empty string count as different, so
                // switching between them raises CodeChanged, although Paint skips both.
                if (this.CodeValue != value)
                {
                    this.CodeChanged?.Invoke(value);
                    this.CodeValue = value;
                }
            }
        }
        /// <summary>
        /// 显示文字颜色
        /// </summary>
        public Color TextColor
        {
            get { return this.TextColorValue; }
            set
            {
                if (this.TextColorValue != value)
                {
                    this.TextColorChanged?.Invoke(value);
                    this.TextColorValue = value;
                }
            }
        }
        /// <summary>
        /// 显示文字字体
        /// </summary>
        public Font TextFont
        {
            get { return this.TextFontValue; }
            set
            {
                if (this.TextFontValue != value)
                {
                    this.TextFontChanged?.Invoke(value);
                    this.TextFontValue = value;
                }
            }
        }
        /// <summary>
        /// 显示文字
        /// </summary>
        public string Text
        {
            get { return this.TextValue; }
            set
            {
                if (this.TextValue != value)
                {
                    this.TextChanged?.Invoke(value);
                    this.TextValue = value;
                }
            }
        }
        /// <summary>
        /// 转向
        /// </summary>
        public bool Turn
        {
            get { return this.TurnValue; }
            set
            {
                if (this.TurnValue != value)
                {
                    this.TurnChanged?.Invoke(value);
                    this.TurnValue = value;
                }
            }
        }
        /// <summary>
        /// 车速
        /// </summary>
        public double Speed
        {
            get { return this.SpeedValue; }
            set
            {
                if (this.SpeedValue != value)
                {
                    this.SpeedChanged?.Invoke(value);
                    this.SpeedValue = value;
                }
            }
        }

        /// <summary>
        /// CarName and TaskCarName are plain auto-properties. They raise no event, and the drawing
        /// code here never reads them.
        /// </summary>
        public string CarName { get; set; }
        public string TaskCarName { get; set; }

        #endregion

        #region 事件
        /// <summary>
        /// 点击事件
        /// </summary>
        public event Action<Node> Click;
        /// <summary>
        /// 进入事件
        /// </summary>
        public event Action<object> Enter;
        /// <summary>
        /// 坐标改变事件
        /// </summary>
        public event Action<int, int> PointChanged;
        /// <summary>
        /// 尺寸改变事件
        /// </summary>
        public event Action<int, int> SizeChanged;
        /// <summary>
        /// 形状改变事件
        /// </summary>
        public event Action<ShapeType> ShapeTypeChanged;
        /// <summary>
        /// 背景颜色改变事件
        /// </summary>
        public event Action<Color> BackColorChanged;
        /// <summary>
        /// 边框宽度改变事件
        /// </summary>
        public event Action<int> BorderWidthChanged;
        /// <summary>
        /// 边框颜色改变事件
        /// </summary>
        public event Action<Color> BorderColorChanged;
        /// <summary>
        /// 编号颜色改变事件
        /// </summary>
        public event Action<Color> CodeColorChanged;
        /// <summary>
        /// 编号字体改变事件
        /// </summary>
        public event Action<Font> CodeFontChanged;
        /// <summary>
        /// 编号改变事件
        /// </summary>
        public event Action<string> CodeChanged;
        /// <summary>
        /// 显示文字颜色改变事件
        /// </summary>
        public event Action<Color> TextColorChanged;
        /// <summary>
        /// 显示文字字体改变事件
        /// </summary>
        public event Action<Font> TextFontChanged;
        /// <summary>
        /// 显示文字改变事件
        /// </summary>
        public event Action<string> TextChanged;
        /// <summary>
        /// 转向改变事件
        /// </summary>
        public event Action<bool> TurnChanged;
        /// <summary>
        /// 车速改变事件
        /// </summary>
        public event Action<double> SpeedChanged;
        /// <summary>
        /// 可视化改变事件
        /// </summary>
        public event Action<bool> VisibleChanged;

        /// <summary>
        /// 刷新父控件
        /// </summary>
        public event Action RefreshParent;
        #endregion

        #region 功能方法
        /// <summary>
        /// 绘制鼠标在该区域内点击触发事件
        /// </summary>
        /// <param name="node">节点</param>
        public void MouseClick(Node node)
        {
            // Raises Click with the node passed in rather than with this instance, so the caller
            // decides what handlers receive.
            this.Click?.Invoke(node);
        }
        /// <summary>
        /// 刷新父控件
        /// </summary>
        public void Refresh()
        {
            // Draws nothing itself; it only raises RefreshParent so an owner can repaint. It does
            // nothing when no handler is attached.
            this.RefreshParent?.Invoke();
        }
        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="g">画布</param>
        /// <param name="d">绘制参数</param>
        public void Refresh(Graphics g, DrawData d)
        {
            // Outside erasure, SourceCopy makes each drawn pixel replace the destination, alpha
            // included, instead of blending with it. The erasure pass keeps whatever mode the
            // caller had set.
            if (!d.Erasure) { g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy; }
            this.Paint(g, d);
            // The mode is reset to SourceOver after every call, whatever it was before, so later
            // drawing on the same Graphics blends normally.
            g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
        }
        /// <summary>
        /// 绘制控件
        /// </summary>
        /// <param name="g">画布</param>
        /// <param name="d">绘制参数</param>
        private void Paint(Graphics g, DrawData d)
        {
            // Hidden nodes are skipped only outside editor mode. In editor mode they are still
            // drawn, filled Silver further down.
            if (!d.EditorMode && !this.Visible) { return; }
            // Scaling is applied to the world size. A 40×20 node at Scaling 0.04 has a scaled
            // height of 0.8, so it is skipped.
            if (this.Size.Width * d.Scaling < 1 || this.Size.Height * d.Scaling < 1) { return; }//缩小到消失
            // Point is the node's centre in world units. The rectangle subtracts the view's
            // CurrentPoint and half the size, scales the result, then adds ShowSize. With Point
            // (100,50), Size (40,20), CurrentPoint (0,0), Scaling 0.5 and ShowSize (300,200),
            // X=(100-20)*0.5+300=340, Y=(50-10)*0.5+200=220, width 20 and height 10. Halving uses
            // integer division, so an odd width of 41 subtracts 20.
            Rectangle r = new Rectangle((int)((this.Point.X - d.CurrentPoint.X - this.Size.Width / 2) * d.Scaling) + d.ShowSize.Width, (int)((this.Point.Y - d.CurrentPoint.Y - this.Size.Height / 2) * d.Scaling) + d.ShowSize.Height, (int)(this.Size.Width * d.Scaling), (int)(this.Size.Height * d.Scaling));
            if (d.Erasure)
            {
                // The erasure pass only clears the selection area. It leaves the cached Scale
                // values unchanged and draws no fill, text or code.
                this.PaintBorder(g, r, d);
            }
            else
            {
                // The screen bounds are cached before the off-screen test below, so the Scale
                // properties stay current even when the node is not drawn.
                this.ScalePoint = r.Location;
                this.ScaleSize = r.Size;
                this.ScaleRectangle = r;
                // Stops drawing when the top-left corner lies more than three times ShowSize from
                // the origin on either axis. With ShowSize (300,200), X may range from -900 to 900
                // and Y from -600 to 600.
                if (this.ScalePoint.X < -d.ShowSize.Width * 3 || this.ScalePoint.Y < -d.ShowSize.Height * 3 || this.ScalePoint.X > d.ShowSize.Width * 3 || this.ScalePoint.Y > d.ShowSize.Height * 3) { return; }
                // Border width is scaled and rounded up, so a 1-pixel border stays 1 at Scaling
                // 0.3 and becomes 3 at Scaling 2.5. A BorderWidth of 0 gives 0, which makes the
                // pen transparent and skips the outline.
                int borderWidth = (int)Math.Ceiling(this.BorderWidth * d.Scaling);
                using Pen pen = new Pen(borderWidth > 0 ? this.BorderColor : Color.Transparent, borderWidth);
                using SolidBrush backBrush = new SolidBrush(this.Visible ? this.BackColor : Color.Silver);
                // Only Circle and Rectangle get a body. Any other ShapeType draws no fill or
                // outline, but the text, code and selection handles are still drawn.
                if (this.ShapeType == ShapeType.Circle)
                {
                    g.FillEllipse(backBrush, r);
                    if (borderWidth > 0) { g.DrawEllipse(pen, r); }
                }
                else if (this.ShapeType == ShapeType.Rectangle)
                {
                    g.FillRectangle(backBrush, r);
                    if (borderWidth > 0) { g.DrawRectangle(pen, r); }
                }
                //显示文字
                SizeF ts = new SizeF();
                // Text uses its font size multiplied by Scaling. It is centred horizontally and
                // its bottom sits on the rectangle's bottom edge. Its measured size ts is kept so
                // the code can be placed above it.
                if (!string.IsNullOrEmpty(this.Text))
                {
                    using Font textFont = new Font(this.TextFont.Name, (float)(this.TextFont.Size * d.Scaling));
                    using SolidBrush textBrush = new SolidBrush(this.TextColor);
                    ts = g.MeasureString(this.Text, textFont);
                    // With a scaled width of 20, a text width of 10 and a text height of 6, the
                    // text starts at r.X + 10 - 5 and r.Y + 10 - 6, counting from a scaled height
                    // of 10.
                    Point status = new Point((int)(r.X + this.Size.Width * d.Scaling / 2 - (int)ts.Width / 2), (int)(r.Y + this.Size.Height * d.Scaling - (int)ts.Height));
                    g.DrawString(this.Text, textFont, textBrush, status);
                }
                //指示的地面编号
                if (!string.IsNullOrEmpty(this.Code))
                {
                    using Font codeFont = new Font(this.CodeFont.Name, (float)(this.CodeFont.Size * d.Scaling));
                    using SolidBrush codeBrush = new SolidBrush(this.CodeColor);
                    SizeF cs = g.MeasureString(this.Code, codeFont);
                    // The code is centred in the rectangle by default. When Text is not the empty
                    // string, the code is centred in the space above the text instead. With a
                    // scaled height of 40, text height 12 and code height 20, y = r.Y + (40 - 12)
                    // / 2 - 10 = r.Y + 4. A null Text leaves ts at zero, so both formulas give the
                    // same result.
                    int y = (int)(r.Y + this.Size.Height * d.Scaling / 2 - (int)cs.Height / 2);
                    if (this.Text != "") { y = (int)(r.Y + (this.Size.Height * d.Scaling - (int)ts.Height) / 2 - (int)cs.Height / 2); }
                    Point point = new Point((int)(r.X + this.Size.Width * d.Scaling / 2 - (int)cs.Width / 2), y);
                    g.DrawString(this.Code, codeFont, codeBrush, point);
                }
                //边框
                this.PaintBorder(g, r, d);
            }
        }
        /// <summary>
        /// 绘制边框
        /// </summary>
        /// <param name="g">画布</param>
        /// <param name="r">矩形框</param>
        /// <param name="d">绘制参数</param>
        private void PaintBorder(Graphics g, Rectangle r, DrawData d)
        {
            // The outline and handles are drawn only for selected nodes. An unselected node draws
            // nothing here in either pass.
            if (this.IsSelect)
            {
                using SolidBrush brush = new SolidBrush(this.Focus ? Color.White : Color.Black);
                // Handle squares are at least 6 pixels and grow with zoom. Scaling 0.5 gives 6
                // with half 3, and Scaling 2.5 gives ceil(15) = 15 with half 7.
                int width = (int)Math.Max(6, Math.Ceiling(6 * d.Scaling));
                int half = width / 2;
                Rectangle nr = r;
                // Handles are centred on the rectangle's edges and stick out by half a handle. The
                // erasure area therefore grows by half on each side, a full handle in width and
                // height, to cover them.
                if (d.Erasure)
                {
                    nr.X -= half;
                    nr.Y -= half;
                    nr.Width += width;
                    nr.Height += width;
                    g.FillRectangle(Brushes.Transparent, nr);
                    return;
                }
                using Pen pen = new Pen(Color.Black);
                using Pen pen1 = new Pen(Color.Blue, (int)Math.Ceiling(1 * d.Scaling))
                {
                    DashPattern = new float[] { 2, 2 }
                };
                // The dashed blue outline's pen width is Scaling rounded up: 1 at 0.5 and 3 at
                // 2.5.
                g.DrawRectangle(pen1, nr);
                // Each handle stores its screen square and resize cursor in RectangleCursors,
                // refreshed on every paint. The order is 0 top-left, 1 left middle, 2 bottom-left,
                // 3 top middle, 4 top-right, 5 bottom middle, 6 bottom-right, 7 right middle.
                // Corners on the same diagonal share SizeNWSE or SizeNESW.
                this.RectangleCursors[0].Rectangle = new Rectangle(nr.X - half, nr.Y - half, width, width);
                this.RectangleCursors[0].Cursor = Cursors.SizeNWSE;
                // Each handle is filled white when Focus is true and black otherwise, then
                // outlined in black.
                g.FillRectangle(brush, this.RectangleCursors[0].Rectangle);
                g.DrawRectangle(pen, this.RectangleCursors[0].Rectangle);
                // With nr (340,220,20,10) and half 3, the left middle handle sits at (337, 222),
                // since Y = 220 + 10/2 - 3.
                this.RectangleCursors[1].Rectangle = new Rectangle(nr.X - half, nr.Y + nr.Height / 2 - half, width, width);
                this.RectangleCursors[1].Cursor = Cursors.SizeWE;
                g.FillRectangle(brush, this.RectangleCursors[1].Rectangle);
                g.DrawRectangle(pen, this.RectangleCursors[1].Rectangle);
                this.RectangleCursors[2].Rectangle = new Rectangle(nr.X - half, nr.Y + nr.Height - half, width, width);
                this.RectangleCursors[2].Cursor = Cursors.SizeNESW;
                g.FillRectangle(brush, this.RectangleCursors[2].Rectangle);
                g.DrawRectangle(pen, this.RectangleCursors[2].Rectangle);
                this.RectangleCursors[3].Rectangle = new Rectangle(nr.X + nr.Width / 2 - half, nr.Y - half, width, width);
                this.RectangleCursors[3].Cursor = Cursors.SizeNS;
                g.FillRectangle(brush, this.RectangleCursors[3].Rectangle);
                g.DrawRectangle(pen, this.RectangleCursors[3].Rectangle);
                this.RectangleCursors[4].Rectangle = new Rectangle(nr.X + nr.Width - half, nr.Y - half, width, width);
                this.RectangleCursors[4].Cursor = Cursors.SizeNESW;
                g.FillRectangle(brush, this.RectangleCursors[4].Rectangle);
                g.DrawRectangle(pen, this.RectangleCursors[4].Rectangle);
                this.RectangleCursors[5].Rectangle = new Rectangle(nr.X + nr.Width / 2 - half, nr.Y + nr.Height - half, width, width);
                this.RectangleCursors[5].Cursor = Cursors.SizeNS;
                g.FillRectangle(brush, this.RectangleCursors[5].Rectangle);
                g.DrawRectangle(pen, this.RectangleCursors[5].Rectangle);
                // The bottom-right handle for the same rectangle lands at (357, 227): the far
                // corner is (360, 230), minus half.
                this.RectangleCursors[6].Rectangle = new Rectangle(nr.X + nr.Width - half, nr.Y + nr.Height - half, width, width);
                this.RectangleCursors[6].Cursor = Cursors.SizeNWSE;
                g.FillRectangle(brush, this.RectangleCursors[6].Rectangle);
                g.DrawRectangle(pen, this.RectangleCursors[6].Rectangle);
                this.RectangleCursors[7].Rectangle = new Rectangle(nr.X + nr.Width - half, nr.Y + nr.Height / 2 - half, width, width);
                this.RectangleCursors[7].Cursor = Cursors.SizeWE;
                g.FillRectangle(brush, this.RectangleCursors[7].Rectangle);
                g.DrawRectangle(pen, this.RectangleCursors[7].Rectangle);
            }
        }
        #endregion
    }
}
