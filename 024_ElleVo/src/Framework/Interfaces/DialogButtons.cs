using System;

namespace ElleVo.Framework
{
    /// <summary>
    /// The buttons a saveable dialog shows, as flags. The buttons view models look only at the OK,
    /// Cancel and Apply bits; the other names are spellings of the same buttons that the modules use
    /// (Save closes with the changes saved like OK, Close and Revert leave like Cancel).
    /// </summary>
    [Flags]
    public enum DialogButtons
    {
        None = 0,
        /// <summary>
        /// No buttons of its own: a screen shown inside another's dialog, which saves it.
        /// </summary>
        NoBrowse = None,
        OK = 1,
        Cancel = 2,
        Apply = 4,
        Reset = 8,
        Help = 16,

        Ok = OK,
        Save = OK,
        Close = Cancel,
        Revert = Cancel,
        Restore = Reset,
        SaveButton = Save,
        RevertButton = Revert,

        OKCancel = OK | Cancel,
        OkCancel = OKCancel,
        OK_Cancel = OKCancel,
        SaveCancel = OKCancel,
        Save_or_Cancel = OKCancel,
        RevertOk = OKCancel,
        SaveRevert = OKCancel,
        SaveRevertClose = OKCancel,
        SaveAndRevert = OKCancel,
        /// <summary>
        /// Apply, Cancel and OK.
        /// </summary>
        ApplyCancelOk = OK | Cancel | Apply,

        All = OK | Cancel | Apply,
        OKApplyCancel = All,
        OkApplyCancel = All,
        OkApply = OK | Apply,
        OKCancelApply = All,
        OkCancelApply = All,
        ApplyOkCancel = All,

        /// <summary>
        /// The buttons a saveable screen shows when it is given none: OK and Cancel.
        /// </summary>
        Default = OKCancel,

        OKCancelReset = OK | Cancel | Reset,
        OkCancelHelp = OK | Cancel | Help,

        // A collection's own item actions, which the dialog buttons do not show; Select closes
        // with the chosen item like OK.
        New = 32,
        Edit = 64,
        Delete = 128,
        Remove = Delete,
        Select = OK,
        ApplyClose = Apply | Close,
        OkCancelRemove = OK | Cancel | Remove,
        // Add closes with the new item like OK.
        AddCancel = OKCancel,
        // The list of calibrations: Add and View act on the list itself; Close is Cancel.
        AddViewClose = OKCancel,
        // An explorer item's editor: a Close button only.
        CloseClear = Close,
    }
}
