/*
 * Wraps the pressed mouse button in a reference type, starting at None.
 */
namespace WELBEZO.Map.Models
{
    using System.Windows.Forms;
    public class MouseButtonState
    {
        public MouseButtons Button { get; set; } = MouseButtons.None;
    }
}
