/*
 * Adapts a Stock from the Controls namespace for a property editor such as PropertyGrid. Each
 * property carries Category, DisplayName and Description attributes for grouping and labels. Each
 * one reads straight from the wrapped stock, and on set writes the value back and calls the
 * stock's Refresh. Nothing is copied, so the editor always shows the stock's current values. Enum
 * properties use EnumTypeConverter so their Description text appears instead of member names.
 */
using WELBEZO.Map.Controls;
using WELBEZO.Map.Converters;
using WELBEZO.Map.Enums;
using System.ComponentModel;
using System.Drawing;

namespace WELBEZO.Map.Property
{
    /// <summary>
    /// 储位属性
    /// </summary>
    public class StockProperty
    {
        /// <summary>
        /// The single stock that every property reads and writes. It is assigned once here and
        /// never replaced.
        /// </summary>
        private readonly Stock _stock;
        /// <summary>
        /// Expects a non-null stock. Nothing is checked here, so a null would only surface on the
        /// first property access.
        /// </summary>
        public StockProperty(Stock stock)
        {
            _stock = stock;
        }

        [Category("外观"), DisplayName("位置"), Description("控件位置")]
        public Point Point
        {
            get { return this._stock.Point; }
            // Refresh runs after every set, even when the value is unchanged, so each edit reaches
            // the stock.
            set { this._stock.Point = value; this._stock.Refresh(); }
        }

        [Category("外观"), DisplayName("大小"), Description("控件大小")]
        public Size Size
        {
            get { return this._stock.Size; }
            set { this._stock.Size = value; this._stock.Refresh(); }
        }

        /// <summary>
        /// The editor lists ShapeType members by their Description text. Picking the second entry
        /// stores Rectangle, value 2.
        /// </summary>
        [Category("外观"), DisplayName("形状类型"), Description("形状类型")]
        [TypeConverter(typeof(EnumTypeConverter))]
        public ShapeType ShapeType
        {
            get { return this._stock.ShapeType; }
            set { this._stock.ShapeType = value; this._stock.Refresh(); }
        }

        [Category("外观"), DisplayName("边框宽度"), Description("控件边框宽度")]
        public int BorderWidth
        {
            get { return this._stock.BorderWidth; }
            set { this._stock.BorderWidth = value; this._stock.Refresh(); }
        }

        [Category("外观"), DisplayName("边框颜色"), Description("控件边框颜色")]
        public Color BorderColor
        {
            // The Configs model stores int ARGB values, but the stock exposes BorderColor as a
            // Color, which the editor can pick directly.
            get { return this._stock.BorderColor; }
            set { this._stock.BorderColor = value; this._stock.Refresh(); }
        }

        [Category("内容"), DisplayName("编码颜色"), Description("控件编码颜色")]
        public Color CodeColor
        {
            get { return this._stock.CodeColor; }
            set { this._stock.CodeColor = value; this._stock.Refresh(); }
        }

        /// <summary>
        /// Nullable, so a cleared font is passed to the stock as null.
        /// </summary>
        [Category("内容"), DisplayName("编码字体"), Description("控件编码字体")]
        public Font? CodeFont
        {
            get { return this._stock.CodeFont; }
            set { this._stock.CodeFont = value; this._stock.Refresh(); }
        }

        [Category("内容"), DisplayName("编码内容"), Description("控件编码内容")]
        public string Code
        {
            get { return this._stock.Code; }
            set { this._stock.Code = value; this._stock.Refresh(); }
        }

        [Category("内容"), DisplayName("文本颜色"), Description("控件文本颜色")]
        public Color TextColor
        {
            get { return this._stock.TextColor; }
            set { this._stock.TextColor = value; this._stock.Refresh(); }
        }

        [Category("内容"), DisplayName("文本字体"), Description("控件文本字体")]
        public Font? TextFont
        {
            get { return this._stock.TextFont; }
            set { this._stock.TextFont = value; this._stock.Refresh(); }
        }

        [Category("内容"), DisplayName("文本内容"), Description("控件文本内容")]
        public string Text
        {
            get { return this._stock.Text; }
            set { this._stock.Text = value; this._stock.Refresh(); }
        }

        [Category("储位"), DisplayName("储位区域"), Description("储位区域")]
        public string StockArea
        {
            get { return this._stock.StockArea; }
            set { this._stock.StockArea = value; this._stock.Refresh(); }
        }

        /// <summary>
        /// A value of 0 maps to Nothing, and the converter shows that member's Description text.
        /// </summary>
        [Category("储位"), DisplayName("储位状态"), Description("储位状态")]
        [TypeConverter(typeof(EnumTypeConverter))]
        public StockState StockState
        {
            get { return this._stock.StockState; }
            set { this._stock.StockState = value; this._stock.Refresh(); }
        }

        /// <summary>
        /// Nullable, so clearing the field in the editor stores null on the stock.
        /// </summary>
        [Category("储位"), DisplayName("储位状态时间"), Description("储位状态时间")]
        public DateTime? StockStateTime
        {
            get { return this._stock.StockStateTime; }
            set { this._stock.StockStateTime = value; this._stock.Refresh(); }
        }

        [Category("储位"), DisplayName("储位物料"), Description("储位物料")]
        public string StockMaterial
        {
            get { return this._stock.StockMaterial; }
            set { this._stock.StockMaterial = value; this._stock.Refresh(); }
        }

        /// <summary>
        /// Hiding the stock through this property goes through Refresh like every other edit.
        /// </summary>
        [Category("杂项"), DisplayName("可见性"), Description("控件是可见的或隐藏的")]
        public bool Visible { get { return this._stock.Visible; } set { this._stock.Visible = value; this._stock.Refresh(); } }
    }
}
