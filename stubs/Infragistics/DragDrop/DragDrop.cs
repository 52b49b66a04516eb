// Stand-in for Infragistics WPF (DragDrop): drag sources and drop targets attached to elements, and the event arguments of a drag.
using System;
using System.Windows;

namespace Infragistics.DragDrop;

/// <summary>
/// Makes an element draggable; the drag events are raised on it by the drag-and-drop manager.
/// </summary>
public class DragSource
{
    public bool IsDraggable { get; set; }

    public DataTemplate DragTemplate { get; set; }

    public event EventHandler<DragDropStartEventArgs> DragStart;

    public event EventHandler<DragDropMoveEventArgs> DragOver;

    public event EventHandler<DropEventArgs> Drop;

    internal void OnDragStart(DragDropStartEventArgs e) => DragStart?.Invoke(this, e);

    internal void OnDragOver(DragDropMoveEventArgs e) => DragOver?.Invoke(this, e);

    internal void OnDrop(DropEventArgs e) => Drop?.Invoke(this, e);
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

    public static DropTarget GetDropTarget(DependencyObject element) => (DropTarget)element.GetValue(DropTargetProperty);

    public static void SetDropTarget(DependencyObject element, DropTarget value) => element.SetValue(DropTargetProperty, value);
}

/// <summary>
/// The element being dragged and the drop target under it (null when there is none).
/// </summary>
public class DragDropEventArgs : EventArgs
{
    public DragDropEventArgs(UIElement dragSource, UIElement dropTarget)
    {
        DragSource = dragSource;
        DropTarget = dropTarget;
    }

    public UIElement DragSource { get; }

    public UIElement DropTarget { get; }
}

public class DragDropStartEventArgs : DragDropEventArgs
{
    public DragDropStartEventArgs(UIElement dragSource) : base(dragSource, null)
    {
    }
}

public class DragDropMoveEventArgs : DragDropEventArgs
{
    public DragDropMoveEventArgs(UIElement dragSource, UIElement dropTarget) : base(dragSource, dropTarget)
    {
    }
}

public class DropEventArgs : DragDropEventArgs
{
    public DropEventArgs(UIElement dragSource, UIElement dropTarget) : base(dragSource, dropTarget)
    {
    }
}
