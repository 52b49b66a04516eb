/*
 * Provides stationing for a ray that is open-ended in one direction. The reference end takes the
 * given station and the other end is set to an infinity scaled by the factor.
 */
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Routes
{
    public class RaySegmentStationData : StationData
    {
        public RaySegmentStationData(bool isReferenceAtStart)
        {
            IsReferenceAtStart = isReferenceAtStart;
        }

        public bool IsReferenceAtStart { get; }

        /// <summary>
        /// Returns the input station unchanged. Example: with the reference at the start, a station
        /// of 200 gives a start of 200 and an end of +∞.
        /// </summary>
        public override Length SetStationData(Length station, double stationScaleFactor)
        {
            StationScaleFactor = stationScaleFactor;
            StationAtStart = IsReferenceAtStart ? station : Length.NegativeInfinity * StationScaleFactor;
            StationAtEnd = IsReferenceAtStart ? Length.PositiveInfinity * StationScaleFactor : station;
            return station;
        }
    }
}
