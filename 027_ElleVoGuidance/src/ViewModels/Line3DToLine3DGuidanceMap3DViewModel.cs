/*
 * Draws a guidance line, labelled with range and azimuth, on a 3D map layer each time a
 * Point3DToLine3DGuidance... no, a Line3DToLine3DGuidance calculation raises an update. The
 * handler reads tracking data and graphics settings from the event sender and turns both projected
 * positions and their elevations into end points for the inherited DrawGuidance. It then passes
 * the event on to the base handler.
 */
using System;
using System.Windows.Media.Media3D;

using ElleVo.Guidance.Calculations;
using ElleVo.Maps3D.Models;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Guidance.ViewModels
{
    internal class Line3DToLine3DGuidanceMap3DViewModel: GuidanceMap3DViewModel
    {

        public Line3DToLine3DGuidanceMap3DViewModel(LayerControl layer, Line3DToLine3DGuidance guidanceCalculation) : base(layer, guidanceCalculation)
        {
        }

        protected override void OnGuidanceUpdated(object sender, EventArgs e)
        {
            if (sender is Line3DToLine3DGuidance calculation)
            {

                // Returning here also skips base.OnGuidanceUpdated, so hidden guidance never
                // reaches the base handler.
                if (!calculation.Graphics3D.IsVisible)
                {
                    // no renderable objects
                    return;
                }

                if (calculation.TrackingData != null)
                {
                    // An exception while building the points or drawing is swallowed, so the base
                    // handler still runs.
                    try
                    {
                        Point3D referencePoint = calculation.TrackingData.ReferenceProjected2D.ToPoint3D(calculation.TrackingData.ReferenceElevation);
                        Point3D targetPoint = calculation.TrackingData.TargetProjected2D.ToPoint3D(calculation.TrackingData.TargetElevation);
                        DrawGuidance(referencePoint, targetPoint, calculation.TrackingData.Range, calculation.TrackingData.Azimuth, calculation.Graphics3D.LineColor, calculation.Graphics3D.Diameter, calculation.Graphics3D.TextColor, calculation.Graphics3D.TextSize);
                    }
                    catch
                    {
                    }
                }

            }

            // Senders of any other type reach this call without anything being drawn.
            base.OnGuidanceUpdated(sender, e);
        }
    }
}
