// Stand-in for Infragistics WPF (DragDrop): drag sources and drop targets attached to elements, and the event arguments of a drag.
using System;
using System.Windows;

namespace Infragistics.DragDrop;

/// <summary>
/// Makes an element draggable. The stand-in starts no drags, so its events are not raised.
/// </summary>
public class DragSource
{
    public bool IsDraggable { get; set; }

    public DataTemplate DragTemplate { get; set; }

    public event EventHandler<DragDropStartEventArgs> DragStart;

    public event EventHandler<DragDropMoveEventArgs> DragOver;

    public event EventHandler<DropEventArgs> Drop;
}

/// <summary>
/// Makes an element a place where a dragged element can be dropped.
/// </summary>
public class DropTarget
{
    public bool IsDropTarget { get; set; }
}

/// <summary>
/// The attached DragSource and DropTarget of elements.
/// </summary>
public static class DragDropManager
{
    public static readonly DependencyProperty DragSourceProperty = DependencyProperty.RegisterAttached(
        "DragSource", typeof(DragSource), typeof(DragDropManager), new PropertyMetadata(null));

    public static readonly DependencyProperty DropTargetProperty = DependencyProperty.RegisterAttached(
        "DropTarget", typeof(DropTarget), typeof(DragDropManager), new PropertyMetadata(null));

    public static DragSource GetDragSource(DependencyObject element) => (DragSource)element.GetValue(DragSourceProperty);

    public static void SetDragSource(DependencyObject element, DragSource value) => element.SetValue(DragSourceProperty, value);

    public static void SetDropTarget(DependencyObject element, DropTarget value) => element.SetValue(DropTargetProperty, value);
}

/// <summary>
/// The element being dragged and the drop target under it (null when there is none).
/// </summary>
public class DragDropEventArgs : EventArgs
{
    public UIElement DragSource { get; }

    public UIElement DropTarget { get; }
}

public class DragDropStartEventArgs : DragDropEventArgs
{
}

public class DragDropMoveEventArgs : DragDropEventArgs
{
}

public class DropEventArgs : DragDropEventArgs
{
}
