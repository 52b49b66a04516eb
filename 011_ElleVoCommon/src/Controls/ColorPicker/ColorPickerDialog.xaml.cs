/*
 * Marked as flags, with Ok as bit one and Cancel as bit two.
 */
using System;

namespace ElleVo.Common.Controls.ColorPicker
{
    [Flags]
    public enum DialogResult
    {
        Ok = 1,
        Cancel = 2
    }
}
