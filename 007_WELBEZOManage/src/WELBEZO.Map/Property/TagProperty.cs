/*
 * Adapts a Tag from the Controls namespace for a property editor. Each property has Category,
 * DisplayName and Description attributes, reads from the wrapped tag, and on set writes back and
 * calls the tag's Refresh. Compared with StockProperty, it adds a background color and a text
 * direction in place of the storage-slot group.
 */
using WELBEZO.Map.Controls;
using WELBEZO.Map.Converters;
using WELBEZO.Map.Enums;
using System.ComponentModel;
using System.Drawing;

namespace WELBEZO.Map.Property
{
    /// <summary>
    /// 标签属性
    /// </summary>
    public class TagProperty
    {
        /// <summary>
        /// The single tag that every property reads and writes, assigned once in the constructor.
        /// </summary>
        private readonly Tag _tag;
        /// <summary>
        /// Expects a non-null tag. There is no check, so a null only fails on the first property
        /// access.
        /// </summary>
        public TagProperty(Tag tag)
        {
            _tag = tag;
        }

        [Category("外观"), DisplayName("位置"), Description("控件位置")]
        public Point Point
        {
            get { return this._tag.Point; }
            // Each setter writes first and then calls Refresh, so the tag already holds the new
            // value when it refreshes.
            set { this._tag.Point = value; this._tag.Refresh(); }
        }

        [Category("外观"), DisplayName("大小"), Description("控件大小")]
        public Size Size
        {
            get { return this._tag.Size; }
            set { this._tag.Size = value; this._tag.Refresh(); }
        }

        /// <summary>
        /// EnumTypeConverter shows shapes by Description text and parses the chosen text back into
        /// a ShapeType.
        /// </summary>
        [Category("外观"), DisplayName("形状类型"), Description("形状类型")]
        [TypeConverter(typeof(EnumTypeConverter))]
        public ShapeType ShapeType
        {
            get { return this._tag.ShapeType; }
            set { this._tag.ShapeType = value; this._tag.Refresh(); }
        }

        [Category("外观"), DisplayName("背景色"), Description("控件背景色")]
        public Color BackColor
        {
            // Exposed as a Color, while the Configs Tag keeps the same setting as an int ARGB
            // value.
            get { return this._tag.BackColor; }
            set { this._tag.BackColor = value; this._tag.Refresh(); }
        }

        [Category("外观"), DisplayName("边框宽度"), Description("控件边框宽度")]
        public int BorderWidth
        {
            get { return this._tag.BorderWidth; }
            set { this._tag.BorderWidth = value; this._tag.Refresh(); }
        }

        [Category("外观"), DisplayName("边框颜色"), Description("控件边框颜色")]
        public Color BorderColor
        {
            get { return this._tag.BorderColor; }
            set { this._tag.BorderColor = value; this._tag.Refresh(); }
        }

        [Category("内容"), DisplayName("编码颜色"), Description("控件编码颜色")]
        public Color CodeColor
        {
            get { return this._tag.CodeColor; }
            set { this._tag.CodeColor = value; this._tag.Refresh(); }
        }

        [Category("内容"), DisplayName("编码字体"), Description("控件编码字体")]
        public Font? CodeFont
        {
            get { return this._tag.CodeFont; }
            // Nullable, so a cleared font reaches the tag as null.
            set { this._tag.CodeFont = value; this._tag.Refresh(); }
        }

        [Category("内容"), DisplayName("编码内容"), Description("控件编码内容")]
        public string Code
        {
            get { return this._tag.Code; }
            set { this._tag.Code = value; this._tag.Refresh(); }
        }

        [Category("内容"), DisplayName("文本颜色"), Description("控件文本颜色")]
        public Color TextColor
        {
            get { return this._tag.TextColor; }
            set { this._tag.TextColor = value; this._tag.Refresh(); }
        }

        [Category("内容"), DisplayName("文本字体"), Description("控件文本字体")]
        public Font? TextFont
        {
            get { return this._tag.TextFont; }
            set { this._tag.TextFont = value; this._tag.Refresh(); }
        }

        [Category("内容"), DisplayName("文本内容"), Description("控件文本内容")]
        public string Text
        {
            get { return this._tag.Text; }
            set { this._tag.Text = value; this._tag.Refresh(); }
        }

        /// <summary>
        /// Choosing an entry stores 1 for Horizontal or 2 for Vertical. The converter finds the
        /// member by matching its Description text.
        /// </summary>
        [Category("标签"), DisplayName("文字方向"), Description("控件文字绘制方向")]
        [TypeConverter(typeof(EnumTypeConverter))]
        public StringDirection StringDirection
        {
            get { return this._tag.StringDirection; }
            set { this._tag.StringDirection = value; this._tag.Refresh(); }
        }

        [Category("杂项"), DisplayName("可见性"), Description("控件是可见的或隐藏的")]
        public bool Visible { get { return this._tag.Visible; } set { this._tag.Visible = value; this._tag.Refresh(); } }
    }
}
