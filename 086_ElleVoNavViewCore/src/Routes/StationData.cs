/*
 * Holds the azimuth, length and stationing of a segment. Values stay Invalid or NaN until they are
 * set.
 */
using ElleVo.Common.Units;
using System;

namespace ElleVo.NavViewCore.Routes
{
    public class StationData
    {
        public Angle ForwardAzimuth { get; set; } = Angle.Invalid;
        public Length SegmentLength { get; set; } = Length.Invalid;
        public double StationScaleFactor { get; set; } = double.NaN;
        public Length StationAtStart { get; set; } = Length.Invalid;
        public Length StationAtEnd { get; set; }

        public Length GetStation(Length alongLineDistance)
        {
            return StationAtStart + alongLineDistance * StationScaleFactor;
        }
        /// <summary>
        /// Throws on an invalid station, derives the end as start + SegmentLength × factor and
        /// returns it for chaining. SegmentLength must be set first.
        /// </summary>
        public virtual Length SetStationData(Length station, double stationScaleFactor)
        {
            if (!station.IsValid)
                throw new ArgumentException();
            StationAtStart = station;
            StationScaleFactor = stationScaleFactor;
            StationAtEnd = GetStation(SegmentLength);
            return StationAtEnd;
        }
    }
}
