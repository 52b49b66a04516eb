using System;

namespace ElleVo.Common.Cad
{
    /// <summary>
    /// Bit flags that specify the dimensionality of the geometric typed item, when the dimension
    /// is 4.
    /// </summary>
    [Flags]
    internal enum ExtendedDimension : byte
    {
        /// <summary>
        /// Bits combine: 3 means both Z and M are present.
        /// </summary>
        HasZ = 1,
        HasM = 2
    }

    /// <summary>
    /// No members exist for 8–12; keep each number fixed.
    /// </summary>
    internal enum GeometryType
    {
        Point = 1,
        Linestring = 2,
        Polygon = 3,
        MultiPoint = 4,
        MultiLinestring = 5,
        MultiPolygon = 6,
        GeometryCollection = 7,
        Ellipse = 13,
        EllipticalArc = 14,
        Arc = 15
    }
}
