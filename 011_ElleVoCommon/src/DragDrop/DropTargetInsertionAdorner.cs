using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace ElleVo.Common.DragDrop
{
    /// <summary>
    /// A line across the adorned element, at its top edge when the drop goes before the target
    /// item and at its bottom edge when it goes after it.
    /// </summary>
    public class DropTargetInsertionAdorner : Adorner
    {
        private readonly IDropInfo dropInfo;

        public DropTargetInsertionAdorner(UIElement adornedElement, IDropInfo dropInfo)
            : base(adornedElement)
        {
            this.dropInfo = dropInfo;
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Size size = AdornedElement.RenderSize;
            double y = dropInfo != null && dropInfo.InsertPosition.HasFlag(RelativeInsertPosition.AfterTargetItem) ? size.Height : 0;
            var pen = new Pen(SystemColors.HighlightBrush, 2);
            drawingContext.DrawLine(pen, new Point(0, y), new Point(size.Width, y));
        }
    }
}
