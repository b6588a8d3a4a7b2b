/*
 * Adapts a Node for editing in a property grid. Each property is grouped and labelled by
 * ComponentModel attributes and forwards its get and set directly to the node, so no copy of the
 * node's values is held here. Every setter writes the new value first and then calls the node's
 * Refresh. As a result, each change made in the grid is followed by a refresh request on that
 * node. ShapeType goes through EnumTypeConverter for its conversion in the grid.
 */
using WELBEZO.Map.Converters;
using WELBEZO.Map.Enums;
using System.ComponentModel;

namespace WELBEZO.Map.Property;

/// <summary>
/// 节点属性
/// </summary>
public class NodeProperty
{
    /// <summary>
    /// Node being edited; assigned in the constructor and never replaced.
    /// </summary>
    private readonly Node _node;

    public NodeProperty(Node node)
    {
        _node = node;
    }

    [Category("外观"), DisplayName("位置"), Description("控件位置")]
    public Point Point
    {
        // No validation is done here: points, sizes, fonts and strings are passed to the node
        // exactly as the grid supplies them.
        get => _node.Point;
        set
        {
            _node.Point = value;
            _node.Refresh();
        }
    }

    [Category("外观"), DisplayName("大小"), Description("控件大小")]
    public Size Size
    {
        get => _node.Size;
        set
        {
            _node.Size = value;
            _node.Refresh();
        }
    }

    [Category("外观"), DisplayName("形状类型"), Description("形状类型")]
    [TypeConverter(typeof(EnumTypeConverter))]
    public ShapeType ShapeType
    {
        get => _node.ShapeType;
        set
        {
            _node.ShapeType = value;
            _node.Refresh();
        }
    }

    [Category("外观"), DisplayName("背景色"), Description("控件背景色")]
    public Color BackColor
    {
        get => _node.BackColor;
        set
        {
            _node.BackColor = value;
            _node.Refresh();
        }
    }

    [Category("外观"), DisplayName("边框宽度"), Description("控件边框宽度")]
    public int BorderWidth
    {
        get => _node.BorderWidth;
        set
        {
            _node.BorderWidth = value;
            _node.Refresh();
        }
    }

    [Category("外观"), DisplayName("边框颜色"), Description("控件边框颜色")]
    public Color BorderColor
    {
        get => _node.BorderColor;
        set
        {
            _node.BorderColor = value;
            _node.Refresh();
        }
    }

    [Category("内容"), DisplayName("编码颜色"), Description("控件编码颜色")]
    public Color CodeColor
    {
        get => _node.CodeColor;
        set
        {
            _node.CodeColor = value;
            _node.Refresh();
        }
    }

    [Category("内容"), DisplayName("编码字体"), Description("控件编码字体")]
    public Font CodeFont
    {
        get => _node.CodeFont;
        set
        {
            _node.CodeFont = value;
            _node.Refresh();
        }
    }

    [Category("内容"), DisplayName("编码内容"), Description("控件编码内容")]
    public string Code
    {
        get => _node.Code;
        set
        {
            _node.Code = value;
            _node.Refresh();
        }
    }

    [Category("内容"), DisplayName("文本颜色"), Description("控件文本颜色")]
    public Color TextColor
    {
        get => _node.TextColor;
        set
        {
            _node.TextColor = value;
            _node.Refresh();
        }
    }

    [Category("内容"), DisplayName("文本字体"), Description("控件文本字体")]
    public Font TextFont
    {
        get => _node.TextFont;
        set
        {
            _node.TextFont = value;
            _node.Refresh();
        }
    }

    [Category("内容"), DisplayName("文本内容"), Description("控件文本内容")]
    public string Text
    {
        // Text and Code may be set to empty or null from the grid; nothing here checks them before
        // they reach the node.
        get => _node.Text;
        set
        {
            _node.Text = value;
            _node.Refresh();
        }
    }

    [Category("节点"), DisplayName("转弯节点"), Description("转弯节点")]
    public bool Turn
    {
        get => _node.Turn;
        set
        {
            _node.Turn = value;
            _node.Refresh();
        }
    }

    [Category("节点"), DisplayName("行驶速度"), Description("行驶速度")]
    public double Speed
    {
        // This Speed is a double on the node, separate from the int Speed that LineProperty
        // exposes for a line.
        get => _node.Speed;
        set
        {
            _node.Speed = value;
            _node.Refresh();
        }
    }

    [Category("杂项"), DisplayName("可见性"), Description("控件是可见的或隐藏的")]
    public bool Visible
    {
        get => _node.Visible;
        set
        {
            _node.Visible = value;
            _node.Refresh();
        }
    }
}
