using System;

namespace ElleVo.Framework
{
    /// <summary>
    /// Buttons of the framework message box, as flags: a combined value shows each of its buttons,
    /// and a single value names the default button.
    /// </summary>
    [Flags]
    public enum MessageBoxButton
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 4,
        No = 8,
        OKCancel = OK | Cancel,
        YesNo = Yes | No,
        YesNoCancel = Yes | No | Cancel,
    }

    /// <summary>
    /// The icon shown in the framework message box; the values match those of WPF's MessageBoxImage.
    /// </summary>
    public enum MessageBoxImage
    {
        None = 0,
        Hand = 16,
        Error = 16,
        Question = 32,
        Exclamation = 48,
        Warning = 48,
        Asterisk = 64,
        Information = 64,
    }

    /// <summary>
    /// The answer of the framework message box. The "All" answers (apply to all) keep the bit of
    /// their single answer, so OKAll and YesAll still count as OK and Yes.
    /// </summary>
    [Flags]
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 4,
        No = 8,
        All = 16,
        OKAll = OK | All,
        CancelAll = Cancel | All,
        YesAll = Yes | All,
        NoAll = No | All,
    }
}
