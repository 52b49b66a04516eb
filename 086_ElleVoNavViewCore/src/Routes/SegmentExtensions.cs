using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Routes
{
    public static class SegmentExtensions
    {
        /// <summary>
        /// Stations the segment from the given station with a scale factor of 1 and returns the
        /// station at its end (the reference station for a ray).
        /// </summary>
        public static Length SetStationData(this ISegment segment, Length station)
        {
            return segment.SetStationData(station, 1.0);
        }
    }
}
