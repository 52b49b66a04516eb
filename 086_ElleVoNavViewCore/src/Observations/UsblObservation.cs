/*
 * Holds a raw timestamped USBL fix: a code, X, Y and Z offsets, accuracies per axis, and one
 * overall Accuracy value. Every constructor sets UsblReference to Vessel; it stays settable
 * afterwards and is hidden from property browsing. Unlike most observation types here, it
 * implements no Lerp, so it cannot be interpolated through ILerp.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.ComponentModel;
    using System.Numerics;
    using System.Runtime.Serialization;
    using Common.Coordinates;
    using Common.Units;
    using ViewModels;

    [DataContract]
    [DisplayName("Raw USBL")]
    public class UsblObservation : Observation, IRelative3D
    {
        /// <summary>
        /// A single accuracy fills Accuracy and all three axis accuracies.
        /// </summary>
        public UsblObservation(TimeSpan systemTime, string code, Engineering3D engineering3D, Length accuracy)
            : base(systemTime)
        {
            Code = code;
            XValue = engineering3D.X;
            YValue = engineering3D.Y;
            ZValue = engineering3D.Z;
            Accuracy = accuracy;
            AccuracyX = accuracy;
            AccuracyY = accuracy;
            AccuracyZ = accuracy;
            UsblReference = UsblReference.Vessel;
        }

        public UsblObservation(TimeSpan systemTime, string code, Engineering3D engineering3D, Length accuracyX,
                               Length accuracyY, Length accuracyZ)
            : base(systemTime)
        {
            Code = code;
            XValue = engineering3D.X;
            YValue = engineering3D.Y;
            ZValue = engineering3D.Z;
            Accuracy = accuracyZ; // use Z as representative value, much larger than x,y
            AccuracyX = accuracyX;
            AccuracyY = accuracyY;
            AccuracyZ = accuracyZ;
            UsblReference = UsblReference.Vessel;
        }

        /// <summary>
        /// Same as the Engineering3D form with one accuracy, but takes the three offsets as
        /// separate lengths.
        /// </summary>
        public UsblObservation(TimeSpan systemTime, string code, Length xValue, Length yValue, Length zValue,
                               Length accuracy)
            : base(systemTime)
        {
            Code = code;
            XValue = xValue;
            YValue = yValue;
            ZValue = zValue;
            Accuracy = accuracy;
            AccuracyX = accuracy;
            AccuracyY = accuracy;
            AccuracyZ = accuracy;
            UsblReference = UsblReference.Vessel;
        }

        /// <summary>
        /// With no code or accuracy given, the code is fixed to "B00" and every accuracy, overall
        /// and per axis, is 2 m.
        /// </summary>
        public UsblObservation(TimeSpan systemTime, Length xValue, Length yValue, Length zValue) : base(systemTime)
        {
            Code = "B00";
            XValue = xValue;
            YValue = yValue;
            ZValue = zValue;
            Accuracy = Length.FromMetres(2.0);
            AccuracyX = Length.FromMetres(2.0);
            AccuracyY = Length.FromMetres(2.0);
            AccuracyZ = Length.FromMetres(2.0);
            UsblReference = UsblReference.Vessel;
        }

        public string Code { get; set; }

        [DisplayName("X")]
        public Length XValue { get; set; }

        [DisplayName("Y")]
        public Length YValue { get; set; }

        [DisplayName("Z")]
        public Length ZValue { get; set; }

        /// <summary>
        /// Overall accuracy. It is the single accuracy when one is given, AccuracyZ in the per-axis
        /// constructor, or 2 m in the constructor without accuracy.
        /// </summary>
        public Length Accuracy { get; set; }

        [Browsable(false)]
        public UsblReference UsblReference { get; set; }

        [DisplayName("X Accuracy")]
        public Length AccuracyX { get; set; }

        [DisplayName("Y Accuracy")]
        public Length AccuracyY { get; set; }

        [DisplayName("Z Accuracy")]
        public Length AccuracyZ { get; set; }

        #region Observation Overrides

        public override string DisplayName => LocalizedResources.Strings.Usbl;

        public override ObservationViewModel GetViewModel()
        {
            return new UsblObservationViewModel(this);
        }

        #endregion
    }
}
