/*
 * Holds one timestamped total-station reading: a code, a slope distance, and vertical and
 * horizontal angles, each with an accuracy. The measured values are fixed after construction,
 * while Code can still be changed. ToXyz turns the polar reading into X, Y and Z lengths. Lerp
 * interpolates distances linearly and angles through Angle.ShortestAngle differences. GetInvalid
 * gives a reading whose every measured value is invalid.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using Common.Units;
    using ViewModels;

    [DataContract]
    [DisplayName("Total Station")]
    public class TotalStationObservation : Observation, IRelativePolar3D, ILerp<TotalStationObservation>
    {
        /// <summary>
        /// When not supplied, accuracies are set to Length.Invalid and Angle.Invalid.
        /// </summary>
        public TotalStationObservation(TimeSpan systemTime, string code, Length slopeDist, Angle verticalAngle,
                                       Angle horizontalAngle) : base(systemTime)
        {
            Code = code;
            SlopeDistance = slopeDist;
            SlopeDistanceAccuracy = Length.Invalid;
            VerticalAngle = verticalAngle;
            VerticalAngleAccuracy = Angle.Invalid;
            HorizontalAngle = horizontalAngle;
            HorizontalAngleAccuracy = Angle.Invalid;
        }

        public TotalStationObservation(TimeSpan systemTime, string code, Length slopeDist, Length slopeAcc,
                                       Angle verticalAngle, Angle verticalAcc, Angle horizontalAngle,
                                       Angle horizontalAcc)
            : base(systemTime)
        {
            Code = code;
            SlopeDistance = slopeDist;
            SlopeDistanceAccuracy = slopeAcc;
            VerticalAngle = verticalAngle;
            VerticalAngleAccuracy = verticalAcc;
            HorizontalAngle = horizontalAngle;
            HorizontalAngleAccuracy = horizontalAcc;
        }

        /// <summary>
        /// Builds a reading stamped with the given time, with an empty code and every distance,
        /// angle and accuracy set to its Invalid value.
        /// </summary>
        public static TotalStationObservation GetInvalid(TimeSpan systemTime)
        {
            return new TotalStationObservation(systemTime, string.Empty, Length.Invalid, Length.Invalid, Angle.Invalid,
                                               Angle.Invalid, Angle.Invalid, Angle.Invalid);
        }

        public string Code { get; set; }

        [DisplayName("Slope Distance")]
        public Length SlopeDistance { get; }

        [DisplayName("Slope Distance Accuracy")]
        public Length SlopeDistanceAccuracy { get; }

        [DisplayName("Vertical Angle")]
        public Angle VerticalAngle { get; }

        [DisplayName("Vertical Angle Accuracy")]
        public Angle VerticalAngleAccuracy { get; }

        [DisplayName("Horizontal Angle")]
        public Angle HorizontalAngle { get; }

        [DisplayName("Horizontal Angle Accuracy")]
        public Angle HorizontalAngleAccuracy { get; }

        #region Observation Overrides

        public override string DisplayName => LocalizedResources.Strings.TotalStation;

        public override ObservationViewModel GetViewModel()
        {
            return new TotalStationObservationViewModel(this);
        }

        #endregion

        #region Converters

        /// <summary>
        /// The vertical angle is measured from the Z axis, and the horizontal angle from the Y axis
        /// towards X. The horizontal reach SlopeDistance·sin(el) is split by sin and cos of az. For
        /// example, 100 m at vertical 60° and horizontal 90° gives x ≈ 86.6 m, y ≈ 0 m and z = 50
        /// m.
        /// </summary>
        public void ToXyz(out Length x, out Length y, out Length z)
        {
            double az = HorizontalAngle.Radians;
            double el = VerticalAngle.Radians;
            x = SlopeDistance * Math.Sin(el) * Math.Sin(az);
            y = SlopeDistance * Math.Sin(el) * Math.Cos(az);
            z = SlopeDistance * Math.Cos(el);
        }

        #endregion

        #region ILerp

        public TotalStationObservation Lerp(TotalStationObservation nextObs, TimeSpan time)
        {
            double t = (double) (time.Ticks - SystemTime.Ticks) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);
            Length diffSlope = nextObs.SlopeDistance - SlopeDistance;
            Length diffSlopeAcc = nextObs.SlopeDistanceAccuracy - SlopeDistanceAccuracy;
            // Angle differences, accuracies included, come from Angle.ShortestAngle(this, next)
            // rather than the plain subtraction used for the distances.
            Angle diffVertAngle = Angle.ShortestAngle(VerticalAngle, nextObs.VerticalAngle);
            Angle diffVertAccAngle = Angle.ShortestAngle(VerticalAngleAccuracy, nextObs.VerticalAngleAccuracy);
            Angle diffHorzAngle = Angle.ShortestAngle(HorizontalAngle, nextObs.HorizontalAngle);
            Angle diffHorzAccAngle = Angle.ShortestAngle(HorizontalAngleAccuracy, nextObs.HorizontalAngleAccuracy);

            // Each value moves by t of its difference. For example, a slope distance of 50 m to 60
            // m at t = 0.5 gives 55 m.
            Length slopeDist = SlopeDistance.Add(diffSlope * t);
            Length slopeDistAcc = SlopeDistanceAccuracy.Add(diffSlopeAcc * t);
            Angle vertAngle = VerticalAngle.Add(diffVertAngle * t);
            Angle vertAccAngle = VerticalAngleAccuracy.Add(diffVertAccAngle * t);
            Angle horzAngle = HorizontalAngle.Add(diffHorzAngle * t);
            Angle horzAccAngle = HorizontalAngleAccuracy.Add(diffHorzAccAngle * t);

            // Code is taken from this observation; nextObs's code is not compared.
            return new TotalStationObservation(time, Code, slopeDist, slopeDistAcc, vertAngle, vertAccAngle, horzAngle,
                                               horzAccAngle);
        }

        #endregion
    }
}
