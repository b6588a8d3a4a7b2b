/*
 * Paints a MapPanel into bitmaps and sends it clicks directly, then checks pixel colours,
 * selection and Click events. Nodes, lines joining two nodes, stocks and tags are added to the
 * panel; each paint draws them at their map points, and a click selects the element under it. The
 * property wrapper classes are checked to write through to the element or panel they wrap. Pixel
 * checks pick points inside a fill, on a border or just outside a shape, so a small change in
 * drawing size or placement shows up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using WELBEZO.Map.Controls;
using WELBEZO.Map.Enums;
using WELBEZO.Map.Property;
using Xunit;

namespace WELBEZO.Map.Tests
{
    public class MapPanelTests
    {
        /// <summary> A panel whose map point (x, y) is drawn at pixel (x, y), and which takes clicks from the test. </summary>
        private class TestPanel : MapPanel
        {
            /// <summary>
            /// Counts every Invalidated event since the panel was built.
            /// </summary>
            public int Repaints;

            public TestPanel()
            {
                // Panel and map are both 400 by 300 and the view is centred at 200,150, which
                // makes map points land on equal pixels.
                Size = new Size(400, 300);
                MapSize = new Size(400, 300);
                CurrentPoint = new Point(200, 150);
                Invalidated += (s, e) => Repaints++;
                CreateControl();
            }

            public Bitmap Draw()
            {
                var bitmap = new Bitmap(Width, Height);
                // DrawToBitmap runs the panel's own painting, so the bitmap shows what would
                // appear on screen.
                DrawToBitmap(bitmap, new Rectangle(0, 0, Width, Height));
                return bitmap;
            }

            /// <summary>
            /// Calls OnMouseClick directly with one left click at pixel x, y, with no real mouse
            /// input.
            /// </summary>
            public void ClickAt(int x, int y) => OnMouseClick(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        /// <summary>
        /// Compares ARGB values because Color equality also compares names, so Color.Red would not
        /// equal the same colour read back from a bitmap.
        /// </summary>
        private static void AssertColor(Color expected, Bitmap bitmap, int x, int y)
            => Assert.Equal(expected.ToArgb(), bitmap.GetPixel(x, y).ToArgb());

        /// <summary>
        /// Each test node is 40 by 40 and centred on its point, so a node at 60,60 covers 40 to 80
        /// on both axes.
        /// </summary>
        private static Node NewNode(int x, int y, Color color, ShapeType shape = ShapeType.Rectangle)
            => new Node { Point = new Point(x, y), Size = new Size(40, 40), ShapeType = shape, BackColor = color };

        [Fact]
        public void Paint_DrawsEachElementAtItsPlaceInItsColours()
        {
            // The black pixel at 40,60 is the node's left edge in the default border colour.
            // 243,43 lies inside the circle's bounding square but outside the circle, so
            // background shows there. The line has orange at its middle, 160,60, and purple from
            // its border of width 2 four pixels off that middle. A Stock fills white when no
            // colour is set.
            var panel = new TestPanel { MapBackColor = Color.Honeydew };
            var start = NewNode(60, 60, Color.Red);
            var end = NewNode(260, 60, Color.Blue, ShapeType.Circle);
            panel.Add(new Line(start, end) { BackColor = Color.Orange, BorderColor = Color.Purple, BorderWidth = 2 });
            panel.Add(start);
            panel.Add(end);
            panel.Add(new Stock { Point = new Point(60, 200), Size = new Size(60, 40) });
            panel.Add(new Tag { Point = new Point(260, 200), Size = new Size(60, 40), BackColor = Color.Yellow });
            // This node is not added yet, so 340,250 shows background in the first bitmap.
            var coded = NewNode(340, 250, Color.White);

            using (var bitmap = panel.Draw())
            {
                AssertColor(Color.Honeydew, bitmap, 5, 5);
                AssertColor(Color.Red, bitmap, 45, 45);
                AssertColor(Color.Black, bitmap, 40, 60);
                AssertColor(Color.Blue, bitmap, 250, 60);
                AssertColor(Color.Honeydew, bitmap, 243, 43);
                AssertColor(Color.Orange, bitmap, 160, 60);
                AssertColor(Color.Purple, bitmap, 160, 64);
                AssertColor(Color.White, bitmap, 45, 205);
                AssertColor(Color.Yellow, bitmap, 245, 205);
                AssertColor(Color.Honeydew, bitmap, 340, 250);
            }

            panel.Add(coded);
            using (var plain = panel.Draw())
            {
                // plain is drawn before Code is set, so at least one pixel along row 250 across
                // the node must change: the code is drawn inside it.
                coded.Code = "8";
                using (var withCode = panel.Draw())
                {
                    Assert.Contains(Enumerable.Range(325, 30), x => plain.GetPixel(x, 250) != withCode.GetPixel(x, 250));
                }
            }
        }

        [Fact]
        public void Paint_HidesInvisibleElementsOutsideEditorMode()
        {
            // Invisible elements leave the white default map background showing. Editor mode draws
            // them in silver instead.
            var panel = new TestPanel();
            var node = NewNode(100, 100, Color.Red);
            node.Visible = false;
            var line = new Line(NewNode(200, 200, Color.Red), NewNode(300, 200, Color.Red)) { BackColor = Color.Orange, Visible = false };
            panel.Add(node);
            panel.Add(line);

            using (var bitmap = panel.Draw())
            {
                AssertColor(Color.White, bitmap, 100, 100);
                AssertColor(Color.White, bitmap, 250, 200);
            }
            panel.EditorMode = true;
            using (var bitmap = panel.Draw())
            {
                AssertColor(Color.Silver, bitmap, 100, 100);
                AssertColor(Color.Silver, bitmap, 250, 200);
            }
        }

        [Fact]
        public void Paint_DrawsNoBorderForBorderWidthZero()
        {
            // With BorderWidth 0, the box's edge pixel (80 for the node, 220 for the stock) shows
            // background. The stock's whole diagonal from 182,42 to 217,77 stays white fill.
            var panel = new TestPanel { MapBackColor = Color.Honeydew };
            panel.Add(new Node { Point = new Point(60, 60), Size = new Size(40, 40), BackColor = Color.Red, BorderWidth = 0 });
            panel.Add(new Stock { Point = new Point(200, 60), Size = new Size(40, 40), BorderWidth = 0 });

            using (var bitmap = panel.Draw())
            {
                AssertColor(Color.Honeydew, bitmap, 80, 60);
                AssertColor(Color.Honeydew, bitmap, 220, 60);
                Assert.All(Enumerable.Range(182, 36), x => AssertColor(Color.White, bitmap, x, x - 140));
            }
        }

        [Fact]
        public void Click_SelectsTheElementUnderItAndRaisesItsClick()
        {
            var panel = new TestPanel();
            var start = NewNode(60, 60, Color.Red);
            var end = NewNode(260, 60, Color.Red);
            var line = new Line(start, end) { BackColor = Color.Orange };
            var stock = new Stock { Point = new Point(60, 200), Size = new Size(60, 40) };
            var tag = new Tag { Point = new Point(260, 200), Size = new Size(60, 40) };
            panel.Add(line);
            panel.Add(start);
            panel.Add(end);
            panel.Add(stock);
            panel.Add(tag);
            var clicked = new List<object>();
            start.Click += e => clicked.Add(e);
            line.Click += e => clicked.Add(e);
            stock.Click += e => clicked.Add(e);
            tag.Click += e => clicked.Add(e);
            panel.Draw().Dispose();

            // Selection draws black at 60,38, two pixels above the node's top edge.
            panel.ClickAt(60, 60);
            Assert.True(start.IsSelect);
            using (var bitmap = panel.Draw())
            {
                AssertColor(Color.Black, bitmap, 60, 38);
            }
            // A click one pixel off the line's centre selects the line and clears the node, so
            // only one element is selected at a time.
            panel.ClickAt(160, 61);
            Assert.True(line.IsSelect);
            Assert.False(start.IsSelect);
            panel.ClickAt(70, 210);
            panel.ClickAt(250, 190);
            // Each Click passes the element itself, and the events arrive in click order.
            Assert.Equal(new object[] { start, line, stock, tag }, clicked);
            Assert.True(tag.IsSelect && !stock.IsSelect && !line.IsSelect);

            // 160,150 hits no element, so all selections clear and no Click is raised.
            panel.ClickAt(160, 150);
            Assert.False(tag.IsSelect || stock.IsSelect || line.IsSelect || start.IsSelect || end.IsSelect);
            Assert.Equal(4, clicked.Count);
        }

        [Fact]
        public void PropertyWrappers_SetTheValueAndRepaint()
        {
            var panel = new TestPanel();
            var node = NewNode(60, 60, Color.Red);
            var stock = new Stock { Point = new Point(60, 200), Size = new Size(60, 40) };
            var tag = new Tag { Point = new Point(260, 200), Size = new Size(60, 40) };
            var line = new Line(node, NewNode(260, 60, Color.Red));
            panel.Add(node);
            panel.Add(stock);
            panel.Add(tag);
            panel.Add(line);

            // The object initialisers write through the wrappers to the wrapped elements; the
            // wrapper instances themselves are not kept.
            new NodeProperty(node) { BackColor = Color.Green, Point = new Point(100, 100) };
            new StockProperty(stock) { Code = "A01" };
            new TagProperty(tag) { BackColor = Color.Pink };
            new LineProperty(line) { BorderColor = Color.Navy, Speed = 3 };
            new PanelProperty(panel) { BackColor = Color.Beige, MapSize = new Size(300, 300) };

            Assert.Equal((Color.Green, new Point(100, 100)), (node.BackColor, node.Point));
            Assert.Equal("A01", stock.Code);
            Assert.Equal((Color.Navy, 3), (line.BorderColor, line.Speed));
            Assert.Equal((Color.Beige, new Size(300, 300)), (panel.MapBackColor, panel.MapSize));
            Assert.Equal(7, panel.Repaints);
            using (var bitmap = panel.Draw())
            {
                AssertColor(Color.Green, bitmap, 90, 90);
                AssertColor(Color.Pink, bitmap, 245, 205);
                AssertColor(Color.Beige, bitmap, 5, 290);
                // A map 300 wide leaves panel pixels past x 300 outside the map. The control's own
                // background shows there, while Beige shows inside the map.
                AssertColor(SystemColors.Control, bitmap, 350, 150);
            }
        }

        [Fact]
        public void StockFillFollowsStateAndTagTextCanRunVertically()
        {
            var panel = new TestPanel();
            var stock = new Stock { Point = new Point(60, 60), Size = new Size(60, 40) };
            panel.Add(stock);
            // Each state has its own fill: white, light yellow or light green.
            foreach (var (state, color) in new[] { (StockState.Nothing, Color.White), (StockState.Empty, Color.FromArgb(255, 255, 128)), (StockState.Full, Color.FromArgb(128, 255, 128)) })
            {
                stock.StockState = state;
                using (var bitmap = panel.Draw())
                {
                    AssertColor(color, bitmap, 45, 60);
                }
            }
            // Changing the state records a time.
            Assert.NotNull(stock.StockStateTime);

            var tag = new Tag { Point = new Point(200, 150), Size = new Size(120, 120), Text = "WWWWW", TextColor = Color.Red };
            panel.Add(tag);
            // Counts the columns and rows holding red text inside the tag's box (140 to 260, 90 to
            // 210), inset by one pixel to skip the border. Comparing the two counts tells wide
            // text from tall text.
            bool Red(Color c) => c.R > 200 && c.G < 100 && c.B < 100;
            int Columns(Bitmap b) => Enumerable.Range(141, 118).Count(x => Enumerable.Range(91, 118).Any(y => Red(b.GetPixel(x, y))));
            int Rows(Bitmap b) => Enumerable.Range(91, 118).Count(y => Enumerable.Range(141, 118).Any(x => Red(b.GetPixel(x, y))));
            using (var horizontal = panel.Draw())
            {
                tag.StringDirection = StringDirection.Vertical;
                using (var vertical = panel.Draw())
                {
                    Assert.True(Columns(horizontal) > Rows(horizontal));
                    // Mono's libgdiplus draws no DirectionVertical text (both counts are 0 there); GDI+ draws it in a column.
                    Assert.True(Rows(vertical) >= Columns(vertical));
                }
            }
        }

        [Fact]
        public void Line_DrawsOneWayArrowAndTurningArc()
        {
            var panel = new TestPanel();
            var line = new Line(NewNode(100, 150, Color.Red), NewNode(300, 150, Color.Red)) { BackColor = Color.Orange, BorderColor = Color.Purple };
            panel.Add(line);
            using (var twoWay = panel.Draw())
            {
                // 190,144 lies above the line's band, and only a one-way line draws an arrow head
                // that reaches it.
                AssertColor(Color.White, twoWay, 190, 144);
            }
            line.Single = true;
            using (var oneWay = panel.Draw())
            {
                AssertColor(Color.Purple, oneWay, 190, 144);
            }

            line.Single = false;
            // A radius of 100 between nodes 200 apart makes a half circle. Clockwise it passes
            // through 200,50, since y grows downward; anticlockwise it passes through 200,250. The
            // straight midpoint stays empty either way.
            line.TurningRadius = 100;
            line.TurningDirection = TurningDirection.Clockwise;
            using (var clockwise = panel.Draw())
            {
                AssertColor(Color.Orange, clockwise, 200, 50);
                AssertColor(Color.White, clockwise, 200, 150);
                AssertColor(Color.White, clockwise, 200, 250);
            }
            line.TurningDirection = TurningDirection.Anticlockwise;
            using (var anticlockwise = panel.Draw())
            {
                AssertColor(Color.Orange, anticlockwise, 200, 250);
                AssertColor(Color.White, anticlockwise, 200, 50);
            }
        }

        [Fact]
        public void LineLength_ReadsTheDistanceAndMovesTheEndNode()
        {
            // Length reads the distance from start to end, so a 3-4-5 triangle scaled by 10 gives
            // 50.
            Assert.Equal(50, new Line(NewNode(0, 0, Color.Red), NewNode(30, 40, Color.Red)).Length);
            var end = NewNode(40, 20, Color.Red);
            var line = new Line(NewNode(10, 20, Color.Red), end);

            Assert.Equal(30, line.Length);
            // Setting Length keeps the start node and the direction and moves the end node: 30
            // becomes 100 along +x, taking the end from 40,20 to 110,20. The west and south cases
            // below do the same along -x and +y.
            new LineProperty(line).Length = 100;
            Assert.Equal(new Point(110, 20), end.Point);
            Assert.Equal(100, line.Length);

            var west = NewNode(140, 100, Color.Red);
            new Line(NewNode(200, 100, Color.Red), west).Length = 100;
            Assert.Equal(new Point(100, 100), west.Point);
            var south = NewNode(50, 90, Color.Red);
            new Line(NewNode(50, 50, Color.Red), south).Length = 20;
            Assert.Equal(new Point(50, 70), south.Point);
        }
    }
}
