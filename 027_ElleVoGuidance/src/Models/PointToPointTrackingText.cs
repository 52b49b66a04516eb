/*
 * Builds composite text for point-to-point tracking results and for three-axis deltas.
 * PointToPointTrackingText always shows the line's relative range and bearing. Only when
 * includeVelocityAndTime is true at construction does it create, register and update the velocity
 * made good, time of intercept and time to intercept children. DeltaChangeText formats a
 * DeltaChange as a whole and also shows its X, Y and Z lengths as distance strings.
 */
using ElleVo.BigTextView.Models;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Guidance.Calculations;
using System;

namespace ElleVo.Guidance.Models
{
    public class PointToPointTrackingText : TextItem
    {
        private readonly LineSegmentDataText lineSegmentDataText;
        private readonly VelocityMadeGoodText velocityMadeGoodText;
        private readonly TimeOfInterceptText timeOfInterceptText;
        /// <summary>
        /// Fixed at construction. When false, the three optional children are never created, so
        /// VelocityMadeGoodText and TimeOfInterceptText return null.
        /// </summary>
        private readonly bool includeVelocityAndTime;
        /// <summary>
        /// Time to intercept has no public accessor and is set only in the constructor.
        /// </summary>
        private NullableTimeSpanText ttiText;

        public PointToPointTrackingText(IUniqueName item, bool includeVelocityAndTime = true) : base(item)
        {
            this.includeVelocityAndTime = includeVelocityAndTime;
            lineSegmentDataText = new LineSegmentDataText(UniqueName.CreateForNamespace(Id, "Relative Range/Bearing"));
            AddItem(lineSegmentDataText);

            if (includeVelocityAndTime)
            {
                velocityMadeGoodText = new VelocityMadeGoodText(UniqueName.CreateForNamespace(Id, "Relative Velocity"));
                timeOfInterceptText = new TimeOfInterceptText(UniqueName.CreateForNamespace(Id, "Time of Intercept"));
                ttiText = new NullableTimeSpanText(UniqueName.CreateForNamespace(Id, "Time to Intercept"));

                AddItem(velocityMadeGoodText);
                AddItem(timeOfInterceptText);
                AddItem(ttiText);
            }
        }

        public LineSegmentDataText LineSegmentDataText
        {
            get { return lineSegmentDataText; }
        }

        public VelocityMadeGoodText VelocityMadeGoodText
        {
            get { return velocityMadeGoodText; }
        }

        public TimeOfInterceptText TimeOfInterceptText
        {
            get { return timeOfInterceptText; }
        }

        public void UpdateData(TimeSpan systemTime, PointToPointTracking data)
        {
            // A null result invalidates this item and every child, optional ones included, instead
            // of leaving stale values.
            if (data == null)
            {
                InvalidateSelfAndChildren();
                return;
            }

            lineSegmentDataText.UpdateData(systemTime, data.LineData);

            // The same flag guards the update, since the optional children are null when it is
            // false.
            if (includeVelocityAndTime)
            {
                velocityMadeGoodText.UpdateData(systemTime, data);
                timeOfInterceptText.UpdateData(systemTime, data.TOI);
                ttiText.UpdateData(systemTime, data.TTI);
            }
        }
    }

    public class DeltaChangeText : TextItem<DeltaChange>
    {
        private readonly TextItem<Common.Units.Length> deltaXText;
        private readonly TextItem<Common.Units.Length> deltaYText;
        private readonly TextItem<Common.Units.Length> deltaZText;

        /// <summary>
        /// The item's own text comes from ToFormattedString on the whole delta, while the children
        /// show each axis on its own.
        /// </summary>
        public DeltaChangeText(IUniqueName item) : base(item, o => o.ToFormattedString()) 
        {
            deltaXText = new TextItem<Common.Units.Length>(UniqueName.CreateForNamespace(Id, "X"), o => o.ToDistanceString(), null);
            deltaYText = new TextItem<Common.Units.Length>(UniqueName.CreateForNamespace(Id, "Y"), o => o.ToDistanceString(), null);
            deltaZText = new TextItem<Common.Units.Length>(UniqueName.CreateForNamespace(Id, "Z"), o => o.ToDistanceString(), null);

            AddItem(deltaXText);
            AddItem(deltaYText);
            AddItem(deltaZText);
        }

        public override void UpdateData(TimeSpan systemTime, DeltaChange data)
        {
            // Null input invalidates everything and returns before the base update, so the item's
            // own value is not set.
            if (data == null)
            {
                InvalidateSelfAndChildren();
                return;
            }

            deltaXText.UpdateData(systemTime, data.X);
            deltaYText.UpdateData(systemTime, data.Y);
            deltaZText.UpdateData(systemTime, data.Z);

            base.UpdateData(systemTime, data);
        }
    }
}
