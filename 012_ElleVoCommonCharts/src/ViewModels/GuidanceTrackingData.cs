/*
 * Holds one guidance tracking record: ranges, bearing, azimuth and speeds as unit types, plus
 * plain double views of them for binding, with the reverse directions derived on each read. Only
 * Vintage raises a property-change notification; the other setters do not.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Common.Extensions;

namespace ElleVo.Common.Charts.ViewModels
{
    public class GuidanceTrackingData : BindableObject, IGuidanceTrackingData
    {
        private double vintage;

        /// <summary>
        /// Starts each range and angle at zero and Vintage at 100, so the derived getters have
        /// values to work on straight after construction.
        /// </summary>
        public GuidanceTrackingData()
        {
            GridRange = Length.FromDistance(0);
            TrueRange = Length.FromDistance(0);
            Bearing = Angle.FromDegrees(0);
            Azimuth = Angle.FromDegrees(0);
            Vintage = 100;
            IsTarget = false;
        }

        public string Name { get; set; }
        public Length GridRange { get; set; }
        public Length TrueRange { get;set; }
        public Angle Bearing { get; set; }
        /// <summary>
        /// Adds a half turn and then normalizes; a bearing of 270° becomes 450° before
        /// NormalizePositive is applied.
        /// </summary>
        public Angle ReverseBearing => (Bearing + Angle.FromDegrees(180)).NormalizePositive();

        public Angle Azimuth { get; set; }
        public Angle ReverseAzimuth => (Azimuth + Angle.FromDegrees(180)).NormalizePositive();

        public double GridRangeValue => GridRange.DistanceValue;
        public double TrueRangeValue => TrueRange.DistanceValue;
        /// <summary>
        /// The double getters normalize again, so a raw Bearing or Azimuth set outside the positive
        /// range still passes through NormalizePositive before conversion to degrees.
        /// </summary>
        public double BearingValue => Bearing.NormalizePositive().DecimalDegrees;
        public double ReverseBearingValue => ReverseBearing.NormalizePositive().DecimalDegrees;
        public double AzimuthValue => Azimuth.NormalizePositive().DecimalDegrees;
        public double ReverseAzimuthValue => ReverseAzimuth.NormalizePositive().DecimalDegrees;

        public double Vintage
        {
            get => vintage;
            set
            {
                vintage = value;
                NotifyOfPropertyChange(nameof(Vintage));
            }
        }

        public double HeadingValue { get; set; }
        public bool IsTarget { get; set; }

        public Speed Vmg { get; set; }
        public Speed HorzVmg { get; set; }
        public Speed ResidualVmg { get; set; }
        public Speed VertVmg { get; set; }
        public DateTime? Toi { get; set; }
        public TimeSpan? Tti { get; set; }
        public Angle Cmg { get; set; }
    }
}
