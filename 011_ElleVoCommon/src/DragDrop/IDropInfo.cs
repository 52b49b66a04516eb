using System;
using System.Collections;
using System.Windows;

namespace ElleVo.Common.DragDrop
{
    /// <summary>
    /// Where a drag is over or has been released. A drop target sets Effects and
    /// DropTargetAdorner (the adorner's type) in DragOver.
    /// </summary>
    public interface IDropInfo
    {
        object Data { get; }
        IDragInfo DragInfo { get; }
        object TargetItem { get; }
        IEnumerable TargetCollection { get; }
        int InsertIndex { get; }
        RelativeInsertPosition InsertPosition { get; }
        UIElement VisualTarget { get; }
        DragDropEffects Effects { get; set; }
        Type DropTargetAdorner { get; set; }
    }
}
