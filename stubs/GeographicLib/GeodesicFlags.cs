// Stand-in for GeographicLib: which results a geodesic or rhumb line computation returns. The stand-in always computes them all.
using System;

namespace GeographicLib;

[Flags]
public enum GeodesicFlags
{
    All = 0x7F80,
}
