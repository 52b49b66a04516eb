using System;

namespace ElleVo.Common.DragDrop
{
    /// <summary>
    /// The adorner types a drop target hands back in IDropInfo.DropTargetAdorner: Insert draws a
    /// line where the item will go, Highlight outlines the item it is dropped on.
    /// </summary>
    public static class DropTargetAdorners
    {
        public static Type Insert => typeof(DropTargetInsertionAdorner);

        public static Type Highlight => typeof(DropTargetHighlightAdorner);
    }
}
