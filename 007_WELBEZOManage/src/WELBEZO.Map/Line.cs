/*
 * A map line between two nodes, drawn either straight or as a circular arc, with an optional
 * direction arrow and a selection highlight. MapPanel calls Refresh(Graphics, DrawData) while
 * painting; Paint converts both node points to screen coordinates, builds the path, stores it in
 * ScalePath for later hit-testing and strokes it. The Value fields back the properties one-to-one,
 * so setting either gives the same result, and none of the setters repaints by itself; call
 * Refresh() to have the parent invalidate. Length is derived from the node positions and writing
 * it moves the end node.
 */
using WELBEZO.Map.Enums;
using WELBEZO.Map.Models;
using WELBEZO.Map.Utility;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace WELBEZO.Map
{
    /// <summary>
    /// 路径
    /// </summary>
    public class Line
    {
        #region 字段

        /// <summary>
        /// 路径宽度
        /// </summary>
        public const int PathWidth = 6;
        /// <summary>
        /// 起点
        /// </summary>
        public Node StartNodeValue;
        /// <summary>
        /// 终点
        /// </summary>
        public Node EndNodeValue;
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
        /// 单向路线
        /// </summary>
        public bool SingleValue = false;
        /// <summary>
        /// 转弯方向
        /// </summary>
        public TurningDirection TurningDirectionValue = TurningDirection.Nothing;
        /// <summary>
        /// 转弯半径
        /// </summary>
        public int TurningRadiusValue = 0;
        /// <summary>
        /// 行驶速度
        /// </summary>
        public int SpeedValue = 0;
        /// <summary>
        /// 行驶角度
        /// </summary>
        public int AngleValue = 0;
        /// <summary>
        /// 停止时间
        /// </summary>
        public int StopTimeValue = 0;
        /// <summary>
        /// 可视化
        /// </summary>
        public bool VisibleValue = true;

        #endregion

        #region 构造函数
        /// <summary>
        /// 路径
        /// </summary>
        /// <param name="startNode">起点</param>
        /// <param name="endNode">终点</param>
        public Line(Node startNode, Node endNode)
        {
            this.StartNodeValue = startNode;
            this.EndNodeValue = endNode;
        }
        #endregion

        #region 属性

        /// <summary>
        /// 是否选中
        /// </summary>
        public bool IsSelect { get; set; }
        /// <summary>
        /// 缩放后的界面路径
        /// </summary>
        public GraphicsPath ScalePath { get; set; }
        /// <summary>
        /// 起点
        /// </summary>
        public Node StartNode { get { return this.StartNodeValue; } set { this.StartNodeValue = value; } }
        /// <summary>
        /// 终点
        /// </summary>
        public Node EndNode { get { return this.EndNodeValue; } set { this.EndNodeValue = value; } }
        /// <summary>
        /// 长度（起点与终点的距离，设置时沿路径角度移动终点）
        /// </summary>
        public int Length
        {
            // Rounded straight-line distance between the nodes, even when the line is drawn as an
            // arc.
            get { return (int)Math.Round(Calc.PointToDistance(this.StartNode.Point, this.EndNode.Point)); }
            set
            {
                // The start node stays put; the end node is re-placed along the current
                // start-to-end angle at the requested distance.
                double angle = Calc.PointToAngle(this.StartNode.Point, this.EndNode.Point, 0);
                this.EndNode.Point = Calc.GetEndPointByTrigonometric(angle, this.StartNode.Point, value);
            }
        }
        /// <summary>
        /// 背景颜色
        /// </summary>
        public Color BackColor { get { return this.BackColorValue; } set { this.BackColorValue = value; } }
        /// <summary>
        /// 边框宽度
        /// </summary>
        public int BorderWidth { get { return this.BorderWidthValue; } set { this.BorderWidthValue = value; } }
        /// <summary>
        /// 边框颜色
        /// </summary>
        public Color BorderColor { get { return this.BorderColorValue; } set { this.BorderColorValue = value; } }
        /// <summary>
        /// 单向路线
        /// </summary>
        public bool Single { get { return this.SingleValue; } set { this.SingleValue = value; } }
        /// <summary>
        /// 转弯方向
        /// </summary>
        public TurningDirection TurningDirection { get { return this.TurningDirectionValue; } set { this.TurningDirectionValue = value; } }
        /// <summary>
        /// 转弯半径
        /// </summary>
        public int TurningRadius { get { return this.TurningRadiusValue; } set { this.TurningRadiusValue = value; } }
        /// <summary>
        /// 行驶速度
        /// </summary>
        public int Speed { get { return this.SpeedValue; } set { this.SpeedValue = value; } }
        /// <summary>
        /// 行驶角度
        /// </summary>
        public int Angle { get { return this.AngleValue; } set { this.AngleValue = value; } }
        /// <summary>
        /// 停止时间
        /// </summary>
        public int StopTime { get { return this.StopTimeValue; } set { this.StopTimeValue = value; } }
        /// <summary>
        /// 可视化
        /// </summary>
        public bool Visible { get { return this.VisibleValue; } set { this.VisibleValue = value; } }

        #endregion

        #region 事件
        /// <summary>
        /// 点击事件
        /// </summary>
        public event Action<Line> Click;
        /// <summary>
        /// 刷新父控件
        /// </summary>
        public event Action RefreshParent;
        #endregion

        #region 功能方法
        /// <summary>
        /// 绘制鼠标在该区域内点击触发事件
        /// </summary>
        /// <param name="line">路径</param>
        public void MouseClick(Line line)
        {
            this.Click?.Invoke(line);
        }
        /// <summary>
        /// 刷新父控件
        /// </summary>
        public void Refresh()
        {
            this.RefreshParent?.Invoke();
        }
        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="g">画布</param>
        /// <param name="d">绘制参数</param>
        public void Refresh(Graphics g, DrawData d)
        {
            // SourceCopy writes pixels over what is already there instead of blending; the mode is
            // always restored to SourceOver afterwards so later drawing on the same Graphics
            // blends normally.
            if (!d.Erasure) { g.CompositingMode = CompositingMode.SourceCopy; }
            this.Paint(g, d);
            g.CompositingMode = CompositingMode.SourceOver;
        }
        /// <summary>
        /// 绘制控件
        /// </summary>
        /// <param name="g">画布</param>
        /// <param name="d">绘制参数</param>
        private void Paint(Graphics g, DrawData d)
        {
            // Hidden lines are skipped outside editor mode, leaving the previous ScalePath in
            // place.
            if (!d.EditorMode && !this.Visible) { return; }
            Point s = this.ToScalePoint(this.StartNode.Point, d), e = this.ToScalePoint(this.EndNode.Point, d);
            // A zero-length line draws nothing; this also keeps chord away from zero in the
            // divisions below.
            if (s == e) { return; }
            GraphicsPath path = new GraphicsPath();
            if (this.TurningDirection == TurningDirection.Nothing)
            {
                path.AddLine(s, e);
            }
            else
            {
                //转弯圆弧：半径不小于弦长的一半，顺时针时圆心在行进方向右侧
                double chord = Calc.PointToDistance(s, e);
                // The radius can never be below half the chord, otherwise no circle passes through
                // both ends; TurningRadius 0 therefore gives a half circle.
                double radius = Math.Max(this.TurningRadius * d.Scaling, chord / 2);
                // h is the distance from the chord midpoint to the circle centre; Math.Max guards
                // the square root against tiny negative rounding.
                double h = Math.Sqrt(Math.Max(0, radius * radius - chord * chord / 4));
                int side = this.TurningDirection == TurningDirection.Clockwise ? 1 : -1;
                // The centre is the midpoint shifted by h along the chord's perpendicular (-dy,
                // dx)/chord; e.g. s (0,0), e (100,0), radius 100, clockwise gives h 86.6 and
                // centre (50, 86.6), below the chord, which is to the right of travel on a y-down
                // screen.
                double cx = (s.X + e.X) / 2.0 - side * h * (e.Y - s.Y) / chord;
                double cy = (s.Y + e.Y) / 2.0 + side * h * (e.X - s.X) / chord;
                float startAngle = (float)Calc.PointToAngle(cx, cy, s.X, s.Y, 0);
                // Sweep is the central angle 2*asin(chord/2/radius) in degrees, signed by
                // direction: 60 for the example above, 180 for a half circle; Math.Min keeps
                // asin's input at most 1.
                float sweepAngle = (float)(side * 2 * Math.Asin(Math.Min(1, chord / 2 / radius)) * 180 / Math.PI);
                path.AddArc((float)(cx - radius), (float)(cy - radius), (float)(radius * 2), (float)(radius * 2), startAngle, sweepAngle);
            }
            // The previous path is disposed before replacement, because MapPanel hit-tests against
            // whatever is stored here.
            this.ScalePath?.Dispose();
            this.ScalePath = path;
            // The border is painted as a wider stroke under the main stroke so it shows as an
            // outline on each side: border 1, width 6 at Scaling 1 gives an 8 px pen under a 6 px
            // pen.
            int borderWidth = (int)Math.Ceiling(this.BorderWidth * d.Scaling);
            // The stroke is at least 1 px, so it stays visible when zoomed far out.
            int pathWidth = (int)Math.Max(1, Math.Ceiling(PathWidth * d.Scaling));
            if (borderWidth > 0) { using Pen borderPen = new Pen(this.BorderColor, pathWidth + borderWidth * 2); g.DrawPath(borderPen, path); }
            using Pen pathPen = new Pen(this.Visible ? this.BackColor : Color.Silver, pathWidth);
            g.DrawPath(pathPen, path);
            //单向箭头
            if (this.Single)
            {
                using GraphicsPath flat = (GraphicsPath)path.Clone();
                // Flattening turns an arc into line segments so a middle segment can be picked; a
                // straight path keeps its two points, giving its midpoint.
                flat.Flatten();
                PointF[] points = flat.PathPoints;
                // The two points around the middle of the polyline give the local travel
                // direction.
                PointF a = points[points.Length / 2 - 1], b = points[points.Length / 2];
                double length = Calc.PointToDistance(a.X, a.Y, b.X, b.Y);
                // (ux, uy) is the unit vector toward the end node, so the arrow points from start
                // to end.
                float ux = (float)((b.X - a.X) / length), uy = (float)((b.Y - a.Y) / length);
                // Arrow size follows the drawn width: 6 + 2*1 + 4 = 12 px at Scaling 1.
                float mx = (a.X + b.X) / 2, my = (a.Y + b.Y) / 2, size = pathWidth + borderWidth * 2 + 4;
                using SolidBrush arrowBrush = new SolidBrush(this.BorderColor);
                // Triangle with its tip size ahead of the midpoint and two base corners size
                // behind it, spread 0.6*size to each side along the perpendicular.
                g.FillPolygon(arrowBrush, new PointF[]
                {
                    new PointF(mx + ux * size, my + uy * size),
                    new PointF(mx - ux * size - uy * size * 0.6f, my - uy * size + ux * size * 0.6f),
                    new PointF(mx - ux * size + uy * size * 0.6f, my - uy * size - ux * size * 0.6f)
                });
            }
            //选中
            if (this.IsSelect)
            {
                using Pen pen = new Pen(Color.Blue, (int)Math.Ceiling(1 * d.Scaling)) { DashPattern = new float[] { 2, 2 } };
                g.DrawPath(pen, path);
                // Endpoint handles are at least 6 px wide and grow with Scaling.
                int width = (int)Math.Max(6, Math.Ceiling(6 * d.Scaling)), half = width / 2;
                foreach (Point p in new[] { s, e })
                {
                    g.FillRectangle(Brushes.Black, new Rectangle(p.X - half, p.Y - half, width, width));
                }
            }
        }
        /// <summary>
        /// 坐标转为缩放后的界面坐标
        /// </summary>
        /// <param name="p">坐标</param>
        /// <param name="d">绘制参数</param>
        /// <returns>界面坐标</returns>
        private Point ToScalePoint(Point p, DrawData d)
        {
            // Same transform MapPanel uses for the map rectangle: (p - CurrentPoint) * Scaling +
            // ShowSize, truncated to int.
            return new Point((int)((p.X - d.CurrentPoint.X) * d.Scaling) + d.ShowSize.Width, (int)((p.Y - d.CurrentPoint.Y) * d.Scaling) + d.ShowSize.Height);
        }
        #endregion
    }
}
