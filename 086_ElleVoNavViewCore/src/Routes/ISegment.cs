using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// One route segment with stations at each end and true and scaled station data.
    /// </summary>
    public interface ISegment
    {
        Length SegmentLength { get; }
        Length StationAtStart { get; }
        Length StationAtEnd { get; }

        /// <summary>
        /// Scale applied to station values on this segment.
        /// </summary>
        double StationScaleFactor { get; }

        /// <summary>
        /// Arc bulge value; its use for curved segments follows the bulge convention of the CAD
        /// geometry in use.
        /// </summary>
        double Bulge { get; }
        string StartLabel { get; }
        string EndLabel { get; }
        string Name { get; }

        StationData TrueStationData { get; }
        StationData ScaledStationData { get; }

        /// <summary>
        /// Sets the starting station and scale factor into the segment for calculation purposes.
        /// Sets both the scaled and true station data.
        /// </summary>
        /// <param name="station"></param>
        /// <param name="stationScaleFactor"></param>
        /// <returns>Distance from start of segment.  Will be &lt; station for out of segment</returns>
        Length SetStationData(Length station, double stationScaleFactor);

        /// <summary>
        /// True when the position's perpendicular foot falls within the segment.
        /// </summary>
        bool IsPerpendicularToSegment(Projected2D testPosition);
        SegmentTrackingData ProjectToSegment(Projected2D testPosition);
        LineSegment CreatePerpendicular(Length distanceFromStartOfSegment, Length startOfLineOffset, Length endOfLineOffset);
        /// <summary>
        /// Builds a parallel segment the given distance away.
        /// </summary>
        ISegment CreateOffset(Length distance);
        Projected2D CreatePointOnLine(Length distanceFromStartOfSegment, Length offlineDistance);
        Length GetStation(Length alongLineDistance);
        Length GetDistanceFromStart(Length station);
        Projected2D GetLaybackTargetPosition(Length distanceFromStartOfSegment, Length laybackDistance);
    }
}
