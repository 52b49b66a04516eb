using System;

namespace ElleVo.Framework
{
    /// <summary>
    /// Which add and remove buttons are shown, and whether each shows text or an icon. Add and
    /// Remove mean the icon buttons.
    /// </summary>
    [Flags]
    public enum AddRemoveButtons
    {
        None = 0,
        AddText = 1,
        AddImage = 2,
        RemoveText = 4,
        RemoveImage = 8,
        Clear = 16,
        /// <summary>
        /// A list that is filled by a query of its own (its QueryCommand), as the remote USBL calibrations.
        /// </summary>
        Query = 32,

        Add = AddImage,
        Remove = RemoveImage,
        Delete = Remove,
        AddRemove = Add | Remove,
        AddEnabled = Add,
        RemoveEnabled = Remove,
        All = AddRemove,
        AddAndRemove = AddRemove,
        // A list whose own Insert command puts rows before the selection; Add and Remove act as usual.
        InsertAndRemove = AddRemove,
    }
}
