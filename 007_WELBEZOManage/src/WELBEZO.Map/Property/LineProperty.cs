/*
 * Exposes a Line's settings to a property grid through the Category, DisplayName and Description
 * attributes. Each property reads from and writes to the wrapped Line, so nothing is stored here
 * and the grid always shows the line's live values. Setters store the value and then call the
 * line's Refresh, except Speed, Angle and StopTime, which only store it. TurningDirection is
 * converted for display by EnumTypeConverter.
 */
using WELBEZO.Map.Models;
using WELBEZO.Map.Converters;
using WELBEZO.Map.Enums;
using System.ComponentModel;

namespace WELBEZO.Map.Property;

/// <summary>
/// 线条属性
/// </summary>
public class LineProperty
{
    /// <summary>
    /// Wrapped line, set once in the constructor; every getter and setter goes straight to it.
    /// </summary>
    private readonly Line _line;

    public LineProperty(Line line)
    {
        _line = line;
    }

    [Category("外观"), DisplayName("长度"), Description("控件长度")]
    public int Length
    {
        get => _line.Length;
        set
        {
            // The value is written before Refresh is called, so the line already holds the new
            // length when it is refreshed.
            _line.Length = value;
            _line.Refresh();
        }
    }

    [Category("外观"), DisplayName("背景色"), Description("控件背景色")]
    public Color BackColor
    {
        get => _line.BackColor;
        set
        {
            _line.BackColor = value;
            _line.Refresh();
        }
    }

    [Category("外观"), DisplayName("边框宽度"), Description("控件边框宽度")]
    public int BorderWidth
    {
        get => _line.BorderWidth;
        set
        {
            _line.BorderWidth = value;
            _line.Refresh();
        }
    }

    [Category("外观"), DisplayName("边框颜色"), Description("控件边框颜色")]
    public Color BorderColor
    {
        get => _line.BorderColor;
        set
        {
            _line.BorderColor = value;
            _line.Refresh();
        }
    }

    [Category("路径"), DisplayName("单向路线"), Description("是否单向路径")]
    public bool Single
    {
        get => _line.Single;
        set
        {
            _line.Single = value;
            _line.Refresh();
        }
    }

    [Category("路径"), DisplayName("转弯方向"), Description("转弯方向")]
    [TypeConverter(typeof(EnumTypeConverter))]
    public TurningDirection TurningDirection
    {
        get => _line.TurningDirection;
        set
        {
            _line.TurningDirection = value;
            _line.Refresh();
        }
    }

    [Category("路径"), DisplayName("转弯半径"), Description("转弯半径")]
    public int TurningRadius
    {
        get => _line.TurningRadius;
        set
        {
            _line.TurningRadius = value;
            _line.Refresh();
        }
    }

    [Category("路径"), DisplayName("行驶速度"), Description("行驶速度")]
    public int Speed
    {
        get => _line.Speed;
        // Unlike the appearance and turning setters, Speed, Angle and StopTime do not call Refresh
        // after writing.
        set { _line.Speed = value; }
    }

    [Category("路径"), DisplayName("行驶角度"), Description("行驶角度")]
    public int Angle
    {
        get => _line.Angle;
        set { _line.Angle = value; }
    }

    [Category("路径"), DisplayName("停止时间"), Description("停止时间（毫秒）")]
    public int StopTime
    {
        get => _line.StopTime;
        set { _line.StopTime = value; }
    }

    [Category("杂项"), DisplayName("可见性"), Description("控件是可见的或隐藏的")]
    public bool Visible
    {
        get => _line.Visible;
        set
        {
            _line.Visible = value;
            _line.Refresh();
        }
    }
}
