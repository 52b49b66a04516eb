/*
 * A flag set in which None is bit 0 (value 1), not zero, so it can combine with the other flags:
 * None | Bottom is 3.
 */
using System;

namespace ElleVo.IO.IxBlueIns.Models
{
    #region Public Enumerations

    [Flags]
    public enum ObservedDvlSources
    {
        None = (1 << 0),

        Bottom = (1 << 1),

        WaterColumn = (1 << 2)
    };

    #endregion Public Enumerations
}
