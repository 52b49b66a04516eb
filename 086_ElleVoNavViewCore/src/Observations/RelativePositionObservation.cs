/*
 * Holds a timestamped X, Y, Z offset with per-axis accuracies and a radius, all as Length values
 * that callers may set after construction. Unlike the other observation types here, it carries no
 * DataContract attribute. Lerp interpolates every one of these values, accuracies and radius
 * included, by working in plain metres.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.ComponentModel;
    using Common.Units;
    using ViewModels;

    [DisplayName("Relative Position")]
    public class RelativePositionObservation : Observation, ILerp<RelativePositionObservation>
    {
        /// <summary>
        /// Assigns no values. Lerp uses this constructor and fills every property through an object
        /// initializer.
        /// </summary>
        public RelativePositionObservation(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        /// <summary>
        /// Accuracies start as Length.Invalid, and Radius is not assigned here.
        /// </summary>
        public RelativePositionObservation(TimeSpan systemTime, Length xValue, Length yValue, Length zValue)
            : base(systemTime)
        {
            XValue = xValue;
            YValue = yValue;
            ZValue = zValue;
            AccuracyX = Length.Invalid;
            AccuracyY = Length.Invalid;
            AccuracyZ = Length.Invalid;
        }

        [DisplayName("X")]
        public Length XValue { get; set; }

        [DisplayName("Y")]
        public Length YValue { get; set; }

        [DisplayName("Z")]
        public Length ZValue { get; set; }

        [DisplayName("X Accuracy")]
        public Length AccuracyX { get; set; }

        [DisplayName("Y Accuracy")]
        public Length AccuracyY { get; set; }

        [DisplayName("Z Accuracy")]
        public Length AccuracyZ { get; set; }

        public Length Radius { get; set; }

        public override string DisplayName => "Relative Position";

        public override ObservationViewModel GetViewModel()
        {
            return new RelativePositionObservationViewModel(this);
        }

        #region ILerp

        public RelativePositionObservation Lerp(RelativePositionObservation nextObs, TimeSpan systemTime)
        {
            // Time fraction between the two observations. For example, this at 2 s, nextObs at 6 s
            // and systemTime 3 s give t = 0.25.
            double t = (double) (systemTime.Ticks - SystemTime.Ticks) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);
            // Differences are taken as metre values and added back through Length.FromMetres. For
            // example, X going from 4 m to 8 m at t = 0.25 gives 5 m.
            double diffX = nextObs.XValue.Metres - XValue.Metres;
            double diffY = nextObs.YValue.Metres - YValue.Metres;
            double diffZ = nextObs.ZValue.Metres - ZValue.Metres;
            double diffAccX = nextObs.AccuracyX.Metres - AccuracyX.Metres;
            double diffAccY = nextObs.AccuracyY.Metres - AccuracyY.Metres;
            double diffAccZ = nextObs.AccuracyZ.Metres - AccuracyZ.Metres;
            double diffRadius = nextObs.Radius.Metres - Radius.Metres;

            Length x = XValue + Length.FromMetres(diffX * t);
            Length y = YValue + Length.FromMetres(diffY * t);
            Length z = ZValue + Length.FromMetres(diffZ * t);
            Length accX = AccuracyX + Length.FromMetres(diffAccX * t);
            Length accY = AccuracyY + Length.FromMetres(diffAccY * t);
            Length accZ = AccuracyZ + Length.FromMetres(diffAccZ * t);
            Length rad = Radius + Length.FromMetres(diffRadius * t);
            return new RelativePositionObservation(systemTime)
                   {
                       XValue = x, YValue = y, ZValue = z, AccuracyX = accX, AccuracyY = accY, AccuracyZ = accZ,
                       Radius = rad
                   };
        }

        #endregion
    }
}
