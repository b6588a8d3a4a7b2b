/*
 * A PropertyGrid docked on the right and a MapPanel filling the rest share one window. Each
 * element's Click handler sets the grid's SelectedObject to a matching property wrapper, and a
 * panel click restores the panel wrapper when no element is selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WELBEZO.Map;
using WELBEZO.Map.Controls;
using WELBEZO.Map.Enums;
using WELBEZO.Map.Property;

namespace Map.Example
{
    /// <summary>
    /// 地图示例：两个节点与一条路径、一个库位和一个标签，点击元素在属性表中显示其属性
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms must run on a single-threaded apartment thread, and controls such as
        /// PropertyGrid rely on this.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Form form = new Form { Text = "WELBEZO.Map", ClientSize = new Size(1000, 600) };
            PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Right, Width = 250 };
            MapPanel panel = new MapPanel { Dock = DockStyle.Fill, MapSize = new Size(750, 600), MapBackColor = Color.Honeydew };
            // Sets CurrentPoint to the map's centre, since 375 and 300 are half of 750 and 600.
            panel.CurrentPoint = new Point(375, 300);
            grid.SelectedObject = new PanelProperty(panel);

            Node start = new Node { Point = new Point(150, 150), Size = new Size(60, 60), Code = "1", Text = "起点", BackColor = Color.LightSkyBlue };
            Node end = new Node { Point = new Point(450, 150), Size = new Size(60, 60), Code = "2", Text = "终点", BackColor = Color.LightSkyBlue };
            Line line = new Line(start, end) { BackColor = Color.Orange, BorderWidth = 2, Single = true };
            Stock stock = new Stock { Point = new Point(150, 400), Size = new Size(100, 80), Code = "A01", Text = "储位", StockState = StockState.Full };
            Tag tag = new Tag { Point = new Point(450, 400), Size = new Size(160, 60), Code = "T1", Text = "充电区", BackColor = Color.LightYellow };

            start.Click += n => grid.SelectedObject = new NodeProperty(n);
            end.Click += n => grid.SelectedObject = new NodeProperty(n);
            line.Click += l => grid.SelectedObject = new LineProperty(l);
            stock.Click += s => grid.SelectedObject = new StockProperty(s);
            tag.Click += t => grid.SelectedObject = new TagProperty(t);
            // If no node, line, stock or tag has IsSelect set, the grid goes back to showing the
            // panel.
            panel.MouseClick += (s, e) =>
            {
                if (!panel.Nodes.Exists(n => n.IsSelect) && !panel.Lines.Exists(l => l.IsSelect)
                    && !panel.Stocks.Exists(k => k.IsSelect) && !panel.Tags.Exists(t => t.IsSelect))
                {
                    grid.SelectedObject = new PanelProperty(panel);
                }
            };

            panel.Add(line);
            panel.Add(start);
            panel.Add(end);
            panel.Add(stock);
            panel.Add(tag);
            // The panel is added before the grid. WinForms docks the last-added control first, so
            // the grid takes the right 250 pixels and the panel fills the rest.
            form.Controls.Add(panel);
            form.Controls.Add(grid);
            Application.Run(form);
        }
    }
}
