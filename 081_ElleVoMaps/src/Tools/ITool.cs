/*
 * Tool contract: takes mouse and key input and can cancel its current operation.
 */
using System.Windows.Input;

namespace ElleVo.Maps.Tools
{
    interface ITool
    {
        void OnMouseDown(MouseButtonEventArgs e);
        void OnMouseMove(MouseEventArgs e);
        void OnMouseUp(MouseButtonEventArgs e);
        void OnKeyDown(KeyEventArgs e);
        void CancelCurrentOperation();
    }
}
