using System;

namespace ElleVo.Common.Cad
{
    /// <summary>
    /// Flags that represent geometry metadata
    /// </summary>
    [Flags]
    public enum MetaDataHeader : byte
    {
        /// <summary>
        /// Single-byte bit field; flags combine, e.g. 1 | 4 = 5 means bounding box plus id list.
        /// </summary>
        None = 0,
        HasBoundingBox = 1,
        HasSizeAttribute = 2,
        HasIdList = 4,
        HasExtendedPrecision = 8,
        IsEmpty = 16,
        Unused6 = 32,
        Unused7 = 64,
        Unused8 = 128  // Not currently used
    }
}
