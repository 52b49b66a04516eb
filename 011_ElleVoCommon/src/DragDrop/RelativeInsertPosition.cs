/*
 * Marked as flags but valued 0, 1 and 2 in order, so BeforeTargetItem is zero and is the default.
 */
using System;

namespace ElleVo.Common.DragDrop
{
    [Flags]
    public enum RelativeInsertPosition
    {
        BeforeTargetItem,
        AfterTargetItem,
        TargetItemCenter
    }
}
