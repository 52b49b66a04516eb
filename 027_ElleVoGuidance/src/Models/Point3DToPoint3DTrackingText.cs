/*
 * Renders a Point3DToPoint3DTracking as a tree of text children: two 3D coordinate texts for
 * reference and target, formatted azimuth, vertical angle and range, and a delta-change text.
 * UpdateData fans one result out to every child, stamped with the result's own SystemTime.
 */
using System;
using ElleVo.BigTextView.Models;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;

namespace ElleVo.Guidance.Models
{
    public class Point3DToPoint3DTrackingText : TextItem
    {
        private readonly Coordinate3DText referencePositionText;
        private readonly Coordinate3DText targetPositionText;
        /// <summary>
        /// Each typed child is given a formatting delegate: the angles use ToDisplayAngleString and
        /// the range uses ToDistanceString.
        /// </summary>
        private readonly TextItem<Angle> azimuthText;
        private readonly TextItem<Angle> verticalAngleText;
        private readonly TextItem<Length> rangeText;
        private readonly DeltaChangeText deltaText;

        public Point3DToPoint3DTrackingText(Common.Interfaces.IUniqueName item)
            : base(item)
        {
            this.referencePositionText = new Coordinate3DText(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Reference Position"));
            this.targetPositionText = new Coordinate3DText(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Target Position"));

            this.azimuthText = new TextItem<Angle>(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Azimuth (T)"), o => o.ToDisplayAngleString());
            this.verticalAngleText = new TextItem<Angle>(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Vertical Angle"), o => o.ToDisplayAngleString());
            this.rangeText = new TextItem<Length>(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Range (G)"), o => o.ToDistanceString());

            this.deltaText = new DeltaChangeText(Common.Helpers.UniqueName.CreateForNamespace(this.Id, "Delta (G)"));
            // Children are attached only in this constructor, so the set of lines is fixed once
            // the item is built.
            AddItem(referencePositionText);
            AddItem(targetPositionText);
            AddItem(azimuthText);
            AddItem(verticalAngleText);
            AddItem(rangeText);
            AddItem(deltaText);
        }

        /// <summary>
        /// Shows one tracking result; null invalidates every child. The positions are held
        /// projected, so their geographic text comes from the working geodesy's inverse projection.
        /// </summary>
        public void UpdateData(Point3DToPoint3DTracking data)
        {
            if (data == null)
            {
                InvalidateSelfAndChildren();
                return;
            }

            // The time comes from the data, not from a clock, so all six children carry the same
            // timestamp as the result.
            var systemTime = data.SystemTime;
            // Each position goes in with a conversion delegate instead of an already converted
            // value; the coordinate text decides when to call ToGeographic2D.
            referencePositionText.UpdateData(systemTime, data.ReferenceProjected2D, p => p.ToGeographic2D(), data.ReferenceElevation, data.ReferenceAltitude);
            targetPositionText.UpdateData(systemTime, data.TargetProjected2D, p => p.ToGeographic2D(), data.TargetElevation, data.TargetAltitude);
            azimuthText.UpdateData(systemTime, data.Azimuth);
            verticalAngleText.UpdateData(systemTime, data.VerticalAngle);
            rangeText.UpdateData(systemTime, data.Range);
            deltaText.UpdateData(systemTime, data.DeltaChange);
        }
    }
}
