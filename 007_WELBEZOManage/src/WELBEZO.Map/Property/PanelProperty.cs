/*
 * Exposes a MapPanel's map background colour and map size to a property grid, forwarding each get
 * and set to the panel's MapBackColor and MapSize without storing or refreshing anything here.
 */
using WELBEZO.Map.Controls;
using System.ComponentModel;

namespace WELBEZO.Map.Property;

/// <summary>
/// 面板属性
/// </summary>
public class PanelProperty
{
    private readonly MapPanel _mapPanel;

    public PanelProperty(MapPanel mapPanel)
    {
        _mapPanel = mapPanel;
    }

    [Category("外观"), DisplayName("背景色"), Description("控件背景色")]
    public Color BackColor
    {
        get => _mapPanel.MapBackColor;
        set { _mapPanel.MapBackColor = value; }
    }

    [Category("外观"), DisplayName("大小"), Description("控件大小")]
    public Size MapSize
    {
        get => _mapPanel.MapSize;
        set { _mapPanel.MapSize = value; }
    }
}
