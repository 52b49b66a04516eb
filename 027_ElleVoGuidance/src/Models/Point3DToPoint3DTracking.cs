/*
 * Plain holder for one point-to-point 3D tracking result. It carries the reference and target
 * positions in projected form with elevation and altitude, the azimuth, vertical angle and range
 * between them, and a delta change, all stamped with SystemTime.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Guidance.Calculations;
using System;

namespace ElleVo.Guidance.Models
{
    public class Point3DToPoint3DTracking
    {
        public TimeSpan SystemTime { get; set; }
        public Projected2D ReferenceProjected2D { get; set; }
        public Length ReferenceElevation { get; set; }
        public Length ReferenceAltitude { get; set; }

        public Projected2D TargetProjected2D { get; set; }
        public Length TargetElevation { get; set; }
        public Length TargetAltitude { get; set; }

        public Angle Azimuth { get; set; }
        public Angle VerticalAngle { get; set; }
        public Length Range { get; set; }
        public DeltaChange DeltaChange { get; set; }
    }
}
