/*
 * Holds plain data for point-to-point tracking: a named node position, grid deltas, line geometry,
 * and the speeds, timing and course between two points. PointToPointTracking owns one
 * LineSegmentData, which owns one DeltaChange, and turns them into a PointTrackObservation or a
 * two-node 3D line. Every length and angle starts as Invalid, so a value that was never set can be
 * told apart from a real zero.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

namespace ElleVo.Guidance.Calculations
{
    internal class NodeData
    {
        public NodeData()
        {
            Geographic2D = Geographic2D.Invalid;
            Projected2D = Projected2D.Invalid;
        }

        public string Name { get; set; }
        public Geographic2D Geographic2D { get; set; }
        public Projected2D Projected2D { get; set; }
    }

    /// <summary>
    /// Delta from local origin (mod grid), non-corrected.
    /// </summary>
    public class DeltaChange
    {
        public DeltaChange()
        {
            X = Length.Invalid;
            Y = Length.Invalid;
            Z = Length.Invalid;
        }

        public Length X { get; set; }
        public Length Y { get; set; }
        public Length Z { get; set; }

        /// <summary>
        /// Each axis is formatted with ToDistanceString, including axes that are still Invalid.
        /// </summary>
        public string ToFormattedString()
        {
            return $"X:{X.ToDistanceString()}, Y:{Y.ToDistanceString()}, Z:{Z.ToDistanceString()}";
        }
    }

    public class LineSegmentData
    {
        public LineSegmentData()
        {
            HorizDistanceTrue = Length.Invalid;
            HorizDistanceGrid = Length.Invalid;
            // Defaults to 1, unlike the other fields, which start as Invalid.
            GridScaleFactor = 1;
            SlopeDistanceGrid = Length.Invalid;
            VertDistance = Length.Invalid;
            DeltaGrid = new DeltaChange();

            Azimuth = Angle.Invalid;
            Bearing = Angle.Invalid;
            Declination = Angle.Invalid;
        }

        public Length HorizDistanceTrue { get; set; }

        public Length HorizDistanceGrid { get; set; }

        public double GridScaleFactor { get; set; }

        public Length SlopeDistanceGrid { get; set; }

        public Length VertDistance { get; set; }

        /// <summary>
        /// The private setter means the delta object is created once in the constructor and then
        /// updated in place.
        /// </summary>
        public DeltaChange DeltaGrid { get; private set; }

        public Angle Azimuth { get; set; }
        public Angle Bearing { get; set; }
        public Angle Declination { get; set; }
    }

    public class PointToPointTracking
    {
        public string FromPointName { get; set; }
        public string ToPointName { get; set; }

        public Point3D FromPoint3D { get; set; }
        public Point3D ToPoint3D { get; set; }

        public TimeSpan SystemTime { get; set; }

        public LineSegmentData LineData { get; set; }

        public Speed VMG { get; set; }
        public Speed HorzVMG { get; set; }
        public Speed ResidualVMG { get; set; }
        public Speed VertVMG { get; set; }

        public DateTime? TOI { get; set; }
        public TimeSpan? TTI { get; set; }

        public Angle CMG { get; set; }

        public PointToPointTracking()
        {
            LineData = new LineSegmentData();
        }

        /// <summary>
        /// Packs the grid horizontal distance and the bearing with the grid deltas, passed in Y, X,
        /// Z order.
        /// </summary>
        public PointTrackObservation GetPointTrackObservation(TimeSpan time)
        {
            return new PointTrackObservation(time,
                LineData.HorizDistanceGrid,
                LineData.Bearing,
                LineData.DeltaGrid.Y,
                LineData.DeltaGrid.X,
                LineData.DeltaGrid.Z);
        }
        
        /// <summary>
        /// The start and end points
        /// </summary>
        internal IEnumerable<Point3D> Get3DLineNodes()
        {
            // Yields exactly two nodes, start then end.
            yield return FromPoint3D;
            yield return ToPoint3D;
        }
    }
}
