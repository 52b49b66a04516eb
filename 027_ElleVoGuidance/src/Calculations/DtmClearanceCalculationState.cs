/*
 * Holds one clearance sample between a body and a DTM point (positions, elevations, azimuth,
 * clearance and state flags) and turns a complete sample into drawable geometry. A new instance
 * starts with every value invalid, and callers fill in the properties. Both conversion methods
 * produce output only when the body and DTM positions and elevations are all valid.
 */
using ElleVo.Common.Units;
using ElleVo.Common.Coordinates;
using ElleVo.NavViewCore.Routes;
using ElleVo.Geodetics.Extensions;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using System;

namespace ElleVo.Guidance.Calculations
{
    internal class DtmClearanceCalculationState
    {

        /// <summary>
        /// Shared default instance; its properties are settable, so it stays invalid only while no
        /// caller writes to it.
        /// </summary>
        public static DtmClearanceCalculationState Invalid { get; } = new DtmClearanceCalculationState();

        /// <summary>
        /// SystemTime is not set here and keeps its default of zero.
        /// </summary>
        public DtmClearanceCalculationState()
        {
            CalculationStateFlags = CalculationStateFlags.None;
            BodyGeographic2D = Geographic2D.Invalid;
            BodyElevation = Length.Invalid;
            HorizontalAzimuth = Angle.Invalid;
            DtmGeographic2D = Geographic2D.Invalid;
            Clearance = Length.Invalid;
            DtmElevation = Length.Invalid;
        }

        public TimeSpan SystemTime { get; set; }
        public CalculationStateFlags CalculationStateFlags { get; set; }
        public Geographic2D BodyGeographic2D { get; set; }
        public Length BodyElevation { get; set; }
        public Angle HorizontalAzimuth { get; set; }
        public Geographic2D DtmGeographic2D { get; set; }
        public Length Clearance { get; set; }
        public Length DtmElevation { get; set; }

        /// <summary>
        /// The elevations must be valid too, though the segment uses only the projected 2D
        /// positions, so this and To3DLineNodes agree on when a sample can be drawn.
        /// </summary>
        public LineSegment ToLineSegment()
        {
            if (!BodyGeographic2D.IsValid || !BodyElevation.IsValid ||
                !DtmGeographic2D.IsValid || !DtmElevation.IsValid)
                return null;
            return new LineSegment(
                BodyGeographic2D.ToProjected2D(),
                DtmGeographic2D.ToProjected2D());
        }

        public IEnumerable<Point3D> To3DLineNodes()
        {
            if (!BodyGeographic2D.IsValid || !BodyElevation.IsValid ||
                !DtmGeographic2D.IsValid || !DtmElevation.IsValid)
                yield break;
            var body2D = BodyGeographic2D.ToProjected2D();
            var seabed2D = DtmGeographic2D.ToProjected2D();
            yield return new Point3D(body2D.GetXValue(), body2D.GetYValue(), BodyElevation.ElevationValue);
            yield return new Point3D(seabed2D.GetXValue(), seabed2D.GetYValue(), DtmElevation.ElevationValue);
        }
    }
}
