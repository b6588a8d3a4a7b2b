/*
 * Represents one drawable, selectable map element holding position, size, shape, colours, fonts,
 * text and code, and paints itself with GDI+ at the current zoom. Each property setter raises its
 * change event before storing the new value, so a handler still reads the old value from the
 * property while receiving the new one; Point and Size pass the difference instead. Drawing goes
 * through Refresh(Graphics, DrawData), which calls Paint, which in turn finishes with PaintBorder.
 * Paint records the scaled screen rectangle in ScalePoint, ScaleSize and ScaleRectangle, and
 * PaintBorder fills the eight RectangleCursors with resize handle areas and cursor shapes.
 * Refresh() without arguments only raises RefreshParent.
 */
using WELBEZO.Map.Models;
using WELBEZO.Map.Enums;
using System.Drawing.Drawing2D;

namespace WELBEZO.Map;

/// <summary>
/// 标签
/// </summary>
public class Tag
{
    /// <summary>
    /// 公开属性：名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 公开属性：锁定
    /// </summary>
    public bool IsLock { get; set; }

    /// <summary>
    /// 公开属性：选择
    /// </summary>
    public bool IsSelect { get; set; }

    /// <summary>
    /// 公开属性：焦点
    /// </summary>
    public bool Focus
    {
        get => FocusValue;
        set
        {
            FocusValue = value;
            // Enter fires only when focus is set to true, and again on every true assignment even
            // if already focused; clearing focus raises nothing.
            if (FocusValue) Enter?.Invoke(this);
        }
    }

    /// <summary>
    /// 公开属性：缩放后的坐标（程序内部使用）
    /// </summary>
    public Point ScalePoint { get; set; }

    /// <summary>
    /// 公开属性：缩放后的大小（程序内部使用）
    /// </summary>
    public Size ScaleSize { get; set; }

    /// <summary>
    /// 公开属性：缩放后的矩形区域（程序内部使用）
    /// </summary>
    public Rectangle ScaleRectangle { get; set; }

    /// <summary>
    /// 公开属性：坐标
    /// </summary>
    public Point Point
    {
        get => PointValue;
        set
        {
            // The move is passed as a delta: going from (100,50) to (110,45) raises
            // PointChanged(10, -5). There is no equality check, so setting the same point still
            // raises (0, 0).
            int differX = value.X - PointValue.X;
            int differY = value.Y - PointValue.Y;
            PointChanged?.Invoke(differX, differY);
            PointValue = value;
        }
    }

    /// <summary>
    /// 公开属性：大小
    /// </summary>
    public Size Size
    {
        get => SizeValue;
        set
        {
            // Both sides are clamped to at least 5 before the delta is computed, so setting (2,
            // 20) on a 10×10 tag stores (5, 20) and raises SizeChanged(-5, 10). As with Point, an
            // unchanged size still raises (0, 0).
            if (value.Width < 5) value.Width = 5;
            if (value.Height < 5) value.Height = 5;
            int differWidth = value.Width - SizeValue.Width;
            int differHeight = value.Height - SizeValue.Height;
            SizeChanged?.Invoke(differWidth, differHeight);
            SizeValue = value;
        }
    }

    /// <summary>
    /// 公开属性：形状类型
    /// </summary>
    public ShapeType ShapeType
    {
        get => ShapeTypeValue;
        set
        {
            // Returns without raising when the value is unchanged; every setter from here through
            // Visible uses the same guard.
            if (ShapeTypeValue == value) return;
            ShapeTypeChanged?.Invoke(value);
            ShapeTypeValue = value;
        }
    }

    /// <summary>
    /// 公开属性：背景颜色
    /// </summary>
    public Color BackColor
    {
        get => BackColorValue;
        set
        {
            if (BackColorValue == value) return;
            BackColorChanged?.Invoke(value);
            BackColorValue = value;
        }
    }

    /// <summary>
    /// 公开属性：边框宽度
    /// </summary>
    public int BorderWidth
    {
        get => BorderWidthValue;
        set
        {
            if (BorderWidthValue == value) return;
            BorderWidthChanged?.Invoke(value);
            BorderWidthValue = value;
        }
    }

    /// <summary>
    /// 公开属性：边框颜色
    /// </summary>
    public Color BorderColor
    {
        get => BorderColorValue;
        set
        {
            if (BorderColorValue == value) return;
            BorderColorChanged?.Invoke(value);
            BorderColorValue = value;
        }
    }

    /// <summary>
    /// 公开属性：编码颜色
    /// </summary>
    public Color CodeColor
    {
        get => CodeColorValue;
        set
        {
            if (CodeColorValue == value) return;
            CodeColorChanged?.Invoke(value);
            CodeColorValue = value;
        }
    }

    /// <summary>
    /// 公开属性：编码字体
    /// </summary>
    public Font CodeFont
    {
        get => CodeFontValue;
        set
        {
            if (CodeFontValue == value) return;
            CodeFontChanged?.Invoke(value);
            CodeFontValue = value;
        }
    }

    /// <summary>
    /// 公开属性：编码内容
    /// </summary>
    public string Code
    {
        get => CodeValue;
        set
        {
            if (CodeValue == value) return;
            CodeChanged?.Invoke(value);
            CodeValue = value;
        }
    }

    /// <summary>
    /// 公开属性：文本颜色
    /// </summary>
    public Color TextColor
    {
        get => TextColorValue;
        set
        {
            if (TextColorValue == value) return;
            TextColorChanged?.Invoke(value);
            TextColorValue = value;
        }
    }

    /// <summary>
    /// 公开属性：文本字体
    /// </summary>
    public Font TextFont
    {
        get => TextFontValue;
        set
        {
            if (TextFontValue == value) return;
            TextFontChanged?.Invoke(value);
            TextFontValue = value;
        }
    }

    /// <summary>
    /// 公开属性：文本内容
    /// </summary>
    public string Text
    {
        get => TextValue;
        set
        {
            if (TextValue == value) return;
            TextChanged?.Invoke(value);
            TextValue = value;
        }
    }

    /// <summary>
    /// 公开属性：方式
    /// </summary>
    public StringDirection StringDirection
    {
        get => StringDirectionValue;
        set
        {
            if (StringDirectionValue == value) return;
            StringDirectionChanged?.Invoke(value);
            StringDirectionValue = value;
        }
    }

    /// <summary>
    /// 公开属性：是否可见
    /// </summary>
    public bool Visible
    {
        get => VisibleValue;
        set
        {
            if (VisibleValue == value) return;
            VisibleChanged?.Invoke(value);
            VisibleValue = value;
        }
    }

    /// <summary>
    /// Eight handle slots created by the constructor; PaintBorder indexes 0 to 7 directly and
    /// overwrites each slot's rectangle and cursor on every selected draw.
    /// </summary>
    public readonly List<RectangleCursor> RectangleCursors = new();

    /// <summary>
    /// Backing fields. All but FocusValue are public, and writing one directly skips the guard and
    /// change event of its property; SizeValue starts at zero because the minimum of 5 is only
    /// enforced through Size.
    /// </summary>
    private bool FocusValue = false;
    public Point PointValue;
    public ShapeType ShapeTypeValue = ShapeType.Rectangle;
    public Color BackColorValue = Color.White;
    public int BorderWidthValue = 1;
    public Color BorderColorValue = Color.Black;
    public Size SizeValue;
    public Color CodeColorValue = Color.Black;
    /// <summary>
    /// Default fonts are size 20 for code and size 10 for text; Paint makes a scaled copy of each
    /// for every draw.
    /// </summary>
    public Font CodeFontValue = new("宋体", 20);
    public string CodeValue;
    public Color TextColorValue = Color.Black;
    public Font TextFontValue = new("宋体", 10);
    public string TextValue;
    public StringDirection StringDirectionValue = StringDirection.Horizontal;
    public bool VisibleValue = true;

    public Tag()
    {
        // Exactly eight handles: four corners and four edge midpoints.
        for (int i = 0; i < 8; i++)
        {
            RectangleCursors.Add(new RectangleCursor());
        }
    }

    /// <summary>
    /// 公开事件：单击
    /// </summary>
    public event Action<Tag> Click;

    /// <summary>
    /// 公开事件：进入
    /// </summary>
    public event Action<object> Enter;

    /// <summary>
    /// 公开事件：坐标变化时触发
    /// </summary>
    public event Action<int, int> PointChanged;

    /// <summary>
    /// 公开事件：大小变化时触发
    /// </summary>
    public event Action<int, int> SizeChanged;

    /// <summary>
    /// 公开事件：形状类型
    /// </summary>
    public event Action<ShapeType> ShapeTypeChanged;

    /// <summary>
    /// 公开事件：背景颜色变化时触发
    /// </summary>
    public event Action<Color> BackColorChanged;

    /// <summary>
    /// 公开事件：边框宽度变化时触发
    /// </summary>
    public event Action<int> BorderWidthChanged;

    /// <summary>
    /// 公开事件：边框颜色变化时触发
    /// </summary>
    public event Action<Color> BorderColorChanged;

    /// <summary>
    /// 公开事件：编码颜色变化时触发
    /// </summary>
    public event Action<Color> CodeColorChanged;

    /// <summary>
    /// 公开事件：编码字体变化时触发
    /// </summary>
    public event Action<Font> CodeFontChanged;

    /// <summary>
    /// 公开事件：编码内容变化时触发
    /// </summary>
    public event Action<string> CodeChanged;

    /// <summary>
    /// 公开事件：文本颜色变化时触发
    /// </summary>
    public event Action<Color> TextColorChanged;

    /// <summary>
    /// 公开事件：文本字体变化时触发
    /// </summary>
    public event Action<Font> TextFontChanged;

    /// <summary>
    /// 公开事件：文本内容变化时触发
    /// </summary>
    public event Action<string> TextChanged;

    /// <summary>
    /// 公开事件：文本方向变化时触发
    /// </summary>
    public event Action<StringDirection> StringDirectionChanged;

    /// <summary>
    /// 公开事件：是否可见
    /// </summary>
    public event Action<bool> VisibleChanged;

    /// <summary>
    /// 公开事件：刷新父级
    /// </summary>
    public event Action RefreshParent;

    /// <summary>
    /// 单击
    /// </summary>
    public void MouseClick(Tag tag)
    {
        // Raises Click with the tag passed in, which need not be this instance.
        Click?.Invoke(tag);
    }

    /// <summary>
    /// 刷新
    /// </summary>
    public void Refresh()
    {
        // Only raises RefreshParent for a listener to redraw; nothing is painted here.
        RefreshParent?.Invoke();
    }

    /// <summary>
    /// 刷新
    /// </summary>
    public void Refresh(Graphics g, DrawData d)
    {
        // In erasure mode the compositing mode is left as it is, which after any earlier call is
        // SourceCopy; under it PaintBorder's Transparent fill replaces pixels instead of blending
        // over them. Normal drawing blends with SourceOver, and afterwards the mode is set back to
        // SourceCopy.
        if (!d.Erasure) g.CompositingMode = CompositingMode.SourceOver;
        Paint(g, d);
        g.CompositingMode = CompositingMode.SourceCopy;
    }

    /// <summary>
    /// 绘制函数
    /// </summary>
    private void Paint(Graphics g, DrawData d)
    {
        #region 公共

        // Outside editor mode a hidden tag draws nothing; in editor mode it is drawn with a silver
        // fill instead of its background colour.
        if (!d.EditorMode && !Visible) return; // 编辑模式下才显示不可见元素
        // Stops when either scaled side is under one pixel, e.g. width 5 at scaling 0.1 gives 0.5.
        if (Size.Width * d.Scaling < 1 || Size.Height * d.Scaling < 1)
        {
            return; // 缩放缩小到不可见时
        }

        // Point is the tag's centre: the rectangle starts half a size up and left, relative to
        // CurrentPoint, is scaled, then shifted by ShowSize. With Point (100,50), Size (20,10),
        // CurrentPoint (0,0), Scaling 2 and ShowSize (400,300) this gives X=(100-10)*2+400=580,
        // Y=(50-5)*2+300=390, width 40 and height 20. Size.Width / 2 is integer division, so odd
        // sizes lose half a unit.
        Rectangle r = new(
            (int)((Point.X - d.CurrentPoint.X - Size.Width / 2) * d.Scaling) + d.ShowSize.Width,
            (int)((Point.Y - d.CurrentPoint.Y - Size.Height / 2) * d.Scaling) + d.ShowSize.Height,
            (int)(Size.Width * d.Scaling),
            (int)(Size.Height * d.Scaling)
        );
        int borderWidth;
        Pen borderPen;
        SizeF textSize;
        SizeF codeSize;

        // Erasure only clears the selection area through PaintBorder and leaves the scaled values
        // from the last normal draw unchanged.
        if (d.Erasure)
        {
            PaintBorder(g, r, d);
            return;
        }

        // Stored before the distance check below, so they stay current even for tags that are then
        // skipped.
        ScalePoint = r.Location; // 缩放后的坐标
        ScaleSize = r.Size; // 缩放后的大小
        ScaleRectangle = r; // 缩放后的矩形

        // A tag whose top-left corner lies beyond three times ShowSize in any direction is not
        // drawn; with ShowSize (400,300) that is X outside -1200..1200 or Y outside -900..900.
        if (ScalePoint.X < -d.ShowSize.Width * 3 ||
            ScalePoint.Y < -d.ShowSize.Height * 3 ||
            ScalePoint.X > d.ShowSize.Width * 3 ||
            ScalePoint.Y > d.ShowSize.Height * 3) return; // 忽略绘制较远的物体

        // The border width scales with zoom and is rounded up, so BorderWidth 1 at scaling 0.3
        // still gives 1; BorderWidth 0 gives a zero-width transparent pen.
        borderWidth = (int)Math.Ceiling(BorderWidth * d.Scaling);
        borderPen = new Pen(borderWidth > 0 ? BorderColor : Color.Transparent, borderWidth);
        borderPen.DashPattern = new float[] { 4, 4 };

        // 绘制形状
        using SolidBrush backBrush = new(Visible ? BackColor : Color.Silver);
        // Only Circle and Rectangle draw a shape; any other ShapeType leaves the area unfilled but
        // still gets text, code and handles.
        if (ShapeType == ShapeType.Circle)
        {
            g.FillEllipse(backBrush, r);
            g.DrawEllipse(borderPen, r);
        }
        else if (ShapeType == ShapeType.Rectangle)
        {
            g.FillRectangle(backBrush, r);
            g.DrawRectangle(borderPen, r);
        }
        borderPen.Dispose();

        // Stays zero when there is no text, so the code layout below still has a defined text
        // size.
        textSize = new SizeF();

        // 绘制文字
        if (!string.IsNullOrEmpty(Text))
        {
            using Font textFont = new(TextFont.Name, (float)(TextFont.Size * d.Scaling));
            using SolidBrush textBrush = new(TextColor);
            // Measured without the vertical format, so Width is the length of the run and Height
            // its line height; the vertical branch uses Width along the Y axis.
            textSize = g.MeasureString(Text, textFont);

            // 水平
            if (StringDirection == StringDirection.Horizontal)
            {
                // Horizontal text is centred across and sits on the bottom edge: with r.X 580,
                // scaled width 40 and text width 30, X = 580 + 20 - 15 = 585.
                Point point = new(
                    (int)(r.X + Size.Width * d.Scaling / 2 - (int)textSize.Width / 2),
                    (int)(r.Y + Size.Height * d.Scaling - (int)textSize.Height)
                );
                g.DrawString(Text, textFont, textBrush, point);
            }
            // 垂直
            else
            {
                // Vertical text runs down the left edge, centred along the height.
                Point point = new(
                    r.X,
                    (int)(r.Y + Size.Height * d.Scaling / 2 - (int)textSize.Width / 2)
                );
                using StringFormat format = new(StringFormatFlags.DirectionVertical);
                g.DrawString(Text, textFont, textBrush, point, format);
            }
        }

        // 绘制编码
        if (!string.IsNullOrEmpty(Code))
        {
            using Font codeFont = new(CodeFont.Name, (float)(CodeFont.Size * d.Scaling));
            using SolidBrush codeBrush = new(CodeColor);
            codeSize = g.MeasureString(Code, codeFont);
            // 水平
            if (StringDirection == StringDirection.Horizontal)
            {
                // Without text the code is centred in the rectangle.
                int codeOffsetY = (int)(r.Y + Size.Height * d.Scaling / 2 -
                                        (int)codeSize.Height / 2);
                // With text the code is centred in the space above the text line: scaled height
                // 20, text height 8 and code height 6 give r.Y + (20-8)/2 - 3 = r.Y + 3. A null
                // Text also takes this branch, but textSize is then zero and the result equals the
                // plain centre.
                if (Text != "") codeOffsetY =
                    (int)(r.Y + (Size.Height * d.Scaling - (int)textSize.Height) / 2d - (int)codeSize.Height / 2);
                Point point = new(
                    (int)(r.X + Size.Width * d.Scaling / 2 - (int)codeSize.Width / 2),
                    codeOffsetY
                );
                g.DrawString(Code, codeFont, codeBrush, point);
            }
            // 垂直
            else
            {
                // Vertical code is centred across the width; with text it is centred in the strip
                // to the right of the text column, whose width is the text height.
                int codeOffsetX = (int)(r.X + (Size.Width * d.Scaling - (int)codeSize.Height) / 2d);
                if (Text != "") codeOffsetX =
                    (int)(r.X + (int)textSize.Height + (Size.Width * d.Scaling - (int)codeSize.Height -
                                                        (int)textSize.Height) / 2d);
                Point point = new(
                    codeOffsetX,
                    (int)(r.Y + Size.Height * d.Scaling / 2 - (int)codeSize.Width / 2)
                );
                using StringFormat format = new(StringFormatFlags.DirectionVertical);
                g.DrawString(Code, codeFont, codeBrush, point, format);
            }
        }

        // Handles are drawn last so they sit on top of the shape and labels.
        PaintBorder(g, r, d);

        #endregion
    }

    /// <summary>
    /// 描绘光标框
    /// </summary>
    private void PaintBorder(Graphics g, Rectangle r, DrawData drawMapData)
    {
        // Only a selected tag gets a frame and handles; otherwise nothing is drawn or erased here.
        if (IsSelect)
        {
            using SolidBrush focusBrush = new(Focus ? Color.White : Color.Black);
            // Handles are at least 6 pixels and grow with zoom: scaling 2.5 gives ceiling(15) =
            // 15, with a half of 7.
            int cursorSize = (int)Math.Max(6, Math.Ceiling(6 * drawMapData.Scaling));
            int cursorHalf = cursorSize / 2;
            Rectangle renderRectangle = r; // 渲染矩形

            if (drawMapData.Erasure)
            {
                // The cleared area is widened by half a handle on each side so handles straddling
                // the edges are erased too.
                renderRectangle.X -= cursorHalf;
                renderRectangle.Y -= cursorHalf;
                renderRectangle.Width += cursorSize;
                renderRectangle.Height += cursorSize;
                g.FillRectangle(Brushes.Transparent, renderRectangle);
            }
            else
            {
                using Pen blackPen = new(Color.Black);
                using Pen bluePen = new(Color.Blue, (int)Math.Ceiling(1 * drawMapData.Scaling));
                bluePen.DashPattern = new float[] { 2, 2 };

                g.DrawRectangle(bluePen, renderRectangle);

                // Handle order: 0 top-left, 1 left middle, 2 bottom-left, 3 top middle, 4
                // top-right, 5 bottom middle, 6 bottom-right, 7 right middle. Each rectangle is
                // centred on its point and stored with a matching resize cursor.
                RectangleCursors[0].Rectangle = new Rectangle(renderRectangle.X - cursorHalf,
                    renderRectangle.Y - cursorHalf, cursorSize, cursorSize);
                RectangleCursors[0].Cursor = Cursors.SizeNWSE;
                g.FillRectangle(focusBrush, RectangleCursors[0].Rectangle);
                g.DrawRectangle(blackPen, RectangleCursors[0].Rectangle);

                RectangleCursors[1].Rectangle = new Rectangle(renderRectangle.X - cursorHalf,
                    renderRectangle.Y + renderRectangle.Height / 2 - cursorHalf, cursorSize, cursorSize);
                RectangleCursors[1].Cursor = Cursors.SizeWE;
                g.FillRectangle(focusBrush, RectangleCursors[1].Rectangle);
                g.DrawRectangle(blackPen, RectangleCursors[1].Rectangle);

                RectangleCursors[2].Rectangle = new Rectangle(renderRectangle.X - cursorHalf,
                    renderRectangle.Y + renderRectangle.Height - cursorHalf, cursorSize, cursorSize);
                RectangleCursors[2].Cursor = Cursors.SizeNESW;
                g.FillRectangle(focusBrush, RectangleCursors[2].Rectangle);
                g.DrawRectangle(blackPen, RectangleCursors[2].Rectangle);

                RectangleCursors[3].Rectangle = new Rectangle(
                    renderRectangle.X + renderRectangle.Width / 2 - cursorHalf,
                    renderRectangle.Y - cursorHalf, cursorSize, cursorSize);
                RectangleCursors[3].Cursor = Cursors.SizeNS;
                g.FillRectangle(focusBrush, RectangleCursors[3].Rectangle);
                g.DrawRectangle(blackPen, RectangleCursors[3].Rectangle);

                RectangleCursors[4].Rectangle = new Rectangle(renderRectangle.X + renderRectangle.Width - cursorHalf,
                    renderRectangle.Y - cursorHalf, cursorSize, cursorSize);
                RectangleCursors[4].Cursor = Cursors.SizeNESW;
                g.FillRectangle(focusBrush, RectangleCursors[4].Rectangle);
                g.DrawRectangle(blackPen, RectangleCursors[4].Rectangle);

                RectangleCursors[5].Rectangle = new Rectangle(
                    renderRectangle.X + renderRectangle.Width / 2 - cursorHalf,
                    renderRectangle.Y + renderRectangle.Height - cursorHalf, cursorSize, cursorSize);
                RectangleCursors[5].Cursor = Cursors.SizeNS;
                g.FillRectangle(focusBrush, RectangleCursors[5].Rectangle);
                g.DrawRectangle(blackPen, RectangleCursors[5].Rectangle);

                RectangleCursors[6].Rectangle = new Rectangle(renderRectangle.X + renderRectangle.Width - cursorHalf,
                    renderRectangle.Y + renderRectangle.Height - cursorHalf, cursorSize, cursorSize);
                RectangleCursors[6].Cursor = Cursors.SizeNWSE;
                g.FillRectangle(focusBrush, RectangleCursors[6].Rectangle);
                g.DrawRectangle(blackPen, RectangleCursors[6].Rectangle);

                RectangleCursors[7].Rectangle = new Rectangle(renderRectangle.X + renderRectangle.Width - cursorHalf,
                    renderRectangle.Y + renderRectangle.Height / 2 - cursorHalf, cursorSize, cursorSize);
                RectangleCursors[7].Cursor = Cursors.SizeWE;
                g.FillRectangle(focusBrush, RectangleCursors[7].Rectangle);
                g.DrawRectangle(blackPen, RectangleCursors[7].Rectangle);
            }
        }
    }
}
