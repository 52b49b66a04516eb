/*
 * Keeps the newest tracking snapshot from each Line3DToLine3DGuidance update and draws it later in
 * Update, not inside the event. Update runs only while the inherited isDirty flag is set. It takes
 * and clears the shared snapshot, then passes its end points, range, azimuth and styling to
 * DrawGuidance.
 */
using ElleVo.Maps3DX.MapLayers;
using ElleVo.Guidance.Calculations;
using ElleVo.Geodetics.Extensions;

using System;
using System.Threading;
using System.Windows.Media.Media3D;
using ElleVo.Guidance.Models;

namespace ElleVo.Guidance.ViewModels
{
    internal class Line3DToLine3DGuidanceMap3DxViewModel : GuidanceMap3DxViewModel
    {
        /// <summary>
        /// Latest undrawn snapshot. It is null once Update has taken it, or when Guidance is not a
        /// Line3DToLine3DGuidance.
        /// </summary>
        private Point3DToPoint3DTracking trackingDataState;


        public Line3DToLine3DGuidanceMap3DxViewModel(Line3DToLine3DGuidance guidanceCalculation, GroupLayer parentLayer) : base(guidanceCalculation, parentLayer)
        {
        }

        protected override void OnGuidanceUpdated(object sender, EventArgs e)
        {
            // Reads Guidance, not sender. A newer snapshot replaces any snapshot Update has not
            // yet drawn.
            _ = Interlocked.Exchange(ref trackingDataState, (Guidance as Line3DToLine3DGuidance)?.TrackingData);

            base.OnGuidanceUpdated(sender, e);
        }

        public override void Update()
        {

            if (!isDirty)
            {
                // not dirty
                return;
            }

            if (Guidance is Line3DToLine3DGuidance calc)
            {

                // Returning here leaves isDirty set and the snapshot stored for a later call.
                if (!calc.Graphics3D.IsVisible)
                {
                    // no renderable objects
                    return;
                }

                // Reading and clearing happen in one atomic step, so a snapshot stored right after
                // this survives for the next Update.
                Point3DToPoint3DTracking trackingData = Interlocked.Exchange(ref trackingDataState, null);
                if (trackingData != null)
                {
                    try
                    {
                        Point3D referencePoint = trackingData.ReferenceProjected2D.ToPoint3D(trackingData.ReferenceElevation);
                        Point3D targetPoint = trackingData.TargetProjected2D.ToPoint3D(trackingData.TargetElevation);
                        DrawGuidance(referencePoint, targetPoint, trackingData.Range, trackingData.Azimuth, calc.Graphics3D.LineColor, calc.Graphics3D.Diameter, calc.Graphics3D.TextColor, calc.Graphics3D.TextSize);
                    }
                    catch
                    {
                    }
                }

            }

            // Cleared even when there was no snapshot or drawing threw.
            isDirty = false;
        }
    }
}
