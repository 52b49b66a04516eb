/*
 * Position-source flags in which None is 1, not 0, so the value zero has no name. For example, GPS
 * | USBL3 is 34.
 */
using System;

namespace ElleVo.IO.IxBlueIns.Models
{
    #region Public Enumerations

    [Flags]
    public enum ObservedPositionSources
    {
        None = (1 << 0),

        GPS = (1 << 1),

        GPS2 = (1 << 2),

        USBL1 = (1 << 3),

        USBL2 = (1 << 4),

        USBL3 = (1 << 5),
    };

    #endregion Public Enumerations
}
