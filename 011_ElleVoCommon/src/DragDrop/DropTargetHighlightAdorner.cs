using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ElleVo.Common.DragDrop
{
    /// <summary>
    /// An outline round the adorned element, for a drop onto the target item itself.
    /// </summary>
    public class DropTargetHighlightAdorner : Adorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement, IDropInfo dropInfo)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var pen = new Pen(SystemColors.HighlightBrush, 2);
            drawingContext.DrawRectangle(null, pen, new Rect(AdornedElement.RenderSize));
        }
    }
}
