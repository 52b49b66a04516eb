/*
 * Compares each incoming 2D position with a reference observation supplied from outside, stores
 * the time difference and the range and bearing between them, and raises DeltaPositionChanged
 * after each successful comparison. ProcessObservation drives the work by recording the
 * observation and calling UpdateComparison. So the deltas change only when a new observation
 * arrives, not when SetReferenceObservation swaps the reference. LengthUnit and SeriesType are
 * display settings, and the static option lists supply their choices.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.Events;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.QcWidgets.Models
{
	internal class Geographic2DObservationSource : QcObservationSource<Geographic2DObservation>
    {
        public Geographic2DObservation ReferenceObservation { get; private set; }

        public TimeSpan DeltaTime { get; private set; }
        public Length DeltaDistance { get; private set; }
        public Angle DeltaAngle { get; private set; }

        public LengthUnit LengthUnit { get; set; }
        public SeriesType SeriesType { get; set; }

        public static IEnumerable<LengthUnit> LengthUnitOptions
        {
            get
            {
                yield return LengthUnit.Metre;
                yield return LengthUnit.Foot;
                yield return LengthUnit.UsSurveyFoot;
                yield return LengthUnit.Millimetre;
                yield return LengthUnit.Centimetre;
                yield return LengthUnit.Kilometre;
            }
        }

        /// <summary>
        /// Maps LengthUnit to a property path under Distance. Any unit not listed here falls back
        /// to metres.
        /// </summary>
        public string GetDistanceValuePath()
        {
            switch (this.LengthUnit)
            {
                case LengthUnit.Metre:
                    return "Distance.Metres";
                case LengthUnit.Millimetre:
                    return "Distance.Millimetres";
                case LengthUnit.Centimetre:
                    return "Distance.Centimetres";
                case LengthUnit.Kilometre:
                    return "Distance.Kilometres";
                case LengthUnit.Foot:
                    return "Distance.Feet";
                case LengthUnit.UsSurveyFoot:
                    return "Distance.UsSurveyFeet";
                default:
                    return "Distance.Metres";
            }
        }

        public static IEnumerable<Tuple<SeriesType, string>> SeriesTypes
        {
            get
            {
                yield return Tuple.Create(SeriesType.PolarScatterSeries, "Polar Scatter");
                yield return Tuple.Create(SeriesType.PolarLineSeries, "Polar Line");
            }
        }

        /// <summary>
        /// The empty delegate lets the event be raised without a null check, even when nothing has
        /// subscribed.
        /// </summary>
        public event EventHandler<EventArgs> DeltaPositionChanged = delegate { };

        public Geographic2DObservationSource(DataSource<Geographic2DObservation> dataSource)
            : base(dataSource)
        {
            this.LengthUnit = Length.DistanceUnitOfMeasureCode;
            this.SeriesType = SeriesType.PolarLineSeries;
        }

        protected override void ProcessObservation(Geographic2DObservation observation)
        {
	        if (observation == null) { return; }
            CurrentObservation = observation;
            UpdateComparison(this.CurrentObservation, ReferenceObservation);
        }

        private void UpdateComparison(Geographic2DObservation currentObs, Geographic2DObservation baseObs)
        {
            // A null observation makes the ?. chain null, which is not true. So a missing position
            // and an invalid one both end the comparison, keeping the previous deltas and raising
            // no event.
            if (currentObs?.Geographic2D.IsValid != true) { return; }
            if (baseObs?.Geographic2D.IsValid != true) { return; }

            // Positive when the reference is older: a current time of 12 s and a reference of 9 s
            // give 3 s.
            this.DeltaTime = currentObs.SystemTime - baseObs.SystemTime;

            // The argument order sets the direction, from the reference point to the current
            // point.
            var rb = Geodesy.Instance.Working.Inverse(baseObs.Geographic2D, currentObs.Geographic2D);
            this.DeltaDistance = rb.Range;
            this.DeltaAngle = rb.Bearing;

            this.DeltaPositionChanged(this, EventArgs.Empty);
        }

        public void SetReferenceObservation(Geographic2DObservation value)
        {
            this.ReferenceObservation = value;
        }
    }
}
