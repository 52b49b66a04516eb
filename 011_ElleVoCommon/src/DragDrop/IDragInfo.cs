using System.Collections;
using System.Windows;

namespace ElleVo.Common.DragDrop
{
    /// <summary>
    /// What is being dragged and where it comes from. The drag source sets Data and Effects in
    /// StartDrag.
    /// </summary>
    public interface IDragInfo
    {
        object Data { get; set; }
        DragDropEffects Effects { get; set; }
        IEnumerable SourceCollection { get; }
        int SourceIndex { get; }
        UIElement VisualSource { get; }
    }
}
