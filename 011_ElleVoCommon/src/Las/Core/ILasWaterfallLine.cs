/*
 * One waterfall line: its point count, UTC and GPS times, and byte arrays of 8-bit intensity and
 * user data.
 */
using System;

namespace ElleVo.Common.Las.Core
{
    public interface ILasWaterfallLine
    {
        int NumberOfPoints { get; }
        DateTime UtcTime { get; }
        double GpsTime { get; }
        byte[] Intensity8Bit { get; }
        byte[] UserData8Bit { get; }
    }
}
