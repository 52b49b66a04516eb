/*
 * A mouse-driven tool that receives left-button down, move and up, lost capture, leave,
 * right-button up and double-click events, each with its source object. CanSave pairs with Save,
 * which returns the tool's state as an XElement.
 */
using System.Windows.Input;
using System.Xml.Linq;

namespace ElleVo.Common.Interfaces
{
    public interface ITool
    {
        void OnMouseLeftButtonDown(object source, MouseButtonEventArgs e);
        void OnMouseMove(object source, MouseEventArgs e);
        void OnMouseLeftButtonUp(object source, MouseButtonEventArgs e);
        void OnLostMouseCapture(object source, MouseEventArgs e);
        void OnMouseLeave(object source, MouseEventArgs e);
        void OnMouseRightButtonUp(object source, MouseButtonEventArgs e);
        void OnMouseDoubleClick(object source, MouseButtonEventArgs e);
        bool CanSave { get; }
        XElement Save();
    }
}
