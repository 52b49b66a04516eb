/*
 * Presents one Submergence B data sentence in a property grid as formatted strings. The Category
 * attributes group these into GP1 values, GP2 standard deviations and GP3 rates and accelerations.
 * Update swaps in a new sentence, and each property re-reads the stored sentence through
 * SubBDataSentence, so nothing is cached between updates. Values mostly use three decimals,
 * standard deviations two, and latitude and longitude seven.
 */
using System.ComponentModel;
using ElleVo.IO.Hydrins.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Hydrins.ViewModels
{
    [DisplayName("HYDRINS Submergence B")]
    internal class SubmergenceBDataSentenceViewModel : NmeaDataSentenceViewModel
    {
        public SubmergenceBDataSentenceViewModel(SubmergenceBDataSentence submergenceBDataSentence)
            : base(submergenceBDataSentence)
        {
        }

        /// <summary>
        /// A null sentence leaves the current one in place; any other sentence replaces it.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            var submergenceBDataSentence = dataSentence;
            if (submergenceBDataSentence == null)
                return;

            DataSentence = submergenceBDataSentence;
        }

        /// <summary>
        /// Hidden from the grid, so the name does not show up as a row.
        /// </summary>
        [Browsable(false)]
        public override string Name => "HYDRINS Submergence B";

        /// <summary>
        /// The cast runs on every property read, so each read reflects the sentence most recently
        /// stored by Update, and it yields null if the stored sentence is of another type.
        /// </summary>
        private SubmergenceBDataSentence SubBDataSentence => DataSentence as SubmergenceBDataSentence;

        [Category("GP1")]
        [DisplayName("UTC Message Time")]
        public string UtcTimeOfDay => SubBDataSentence.UtcTimeOfDay.ToString(@"hh\:mm\:ss\.fff");

        [Category("GP1")]
        [DisplayName("Latitude")]
        public string Latitude => $"{SubBDataSentence.SubBGp1Message.Latitude.DecimalDegrees:F7}°";

        [Category("GP1")]
        [DisplayName("Longitude")]
        public string Longitude => $"{SubBDataSentence.SubBGp1Message.Longitude.DecimalDegrees:F7}°";

        /// <summary>
        /// Lengths are shown in metres with three decimals, for example 12.5 becomes 12.500 m.
        /// </summary>
        [Category("GP1")]
        [DisplayName("Range To Bottom")]
        public string RangeToBottom => $"{SubBDataSentence.SubBGp1Message.RangeToBottom.Metres:F3} m";

        [Category("GP1")]
        [DisplayName("Altitude")]
        public string Altitude => $"{SubBDataSentence.SubBGp1Message.Altitude.Metres:F3} m";

        [Category("GP1")]
        [DisplayName("East Speed")]
        public string EastSpeed => $"{SubBDataSentence.SubBGp1Message.EastSpeed.MetresPerSecond:F3} m/s";

        [Category("GP1")]
        [DisplayName("North Speed")]
        public string NorthSpeed => $"{SubBDataSentence.SubBGp1Message.NorthSpeed.MetresPerSecond:F3} m/s";

        [Category("GP1")]
        [DisplayName("Vertical Speed")]
        public string VerticalSpeed => $"{SubBDataSentence.SubBGp1Message.VerticalSpeed.MetresPerSecond:F3} m/s";

        [Category("GP1")]
        [DisplayName("Speed Thru Water")]
        public string SpeedThruWater => $"{SubBDataSentence.SubBGp1Message.SpeedThruWater.MetresPerSecond:F3} m/s";

        [Category("GP1")]
        [DisplayName("Heading")]
        public string Heading => $"{SubBDataSentence.SubBGp1Message.Heading.DecimalDegrees:F3}°";

        [Category("GP1")]
        [DisplayName("Roll")]
        public string Roll => $"{SubBDataSentence.SubBGp1Message.Roll.DecimalDegrees:F3}°";

        [Category("GP1")]
        [DisplayName("Pitch")]
        public string Pitch => $"{SubBDataSentence.SubBGp1Message.Pitch.DecimalDegrees:F3}°";

        /// <summary>
        /// This value is formatted as it is stored, with no unit property, and m/s is appended as
        /// text.
        /// </summary>
        [Category("GP1")]
        [DisplayName("Longitudinal Velocity")]
        public string LongitudinalVelocity => $"{SubBDataSentence.SubBGp1Message.Xv1LongitudinalVelocity:F3} m/s";

        [Category("GP1")]
        [DisplayName("Transverse Velocity")]
        public string TransverseVelocity => $"{SubBDataSentence.SubBGp1Message.Xv2TransverseVelocity:F3} m/s";

        /// <summary>
        /// Standard deviations use two decimals, so 0.456 becomes 0.46 m.
        /// </summary>
        [Category("GP2")]
        [DisplayName("Latitude Std Dev")]
        public string LatitudeStdDev => $"{SubBDataSentence.SubBGp2Message.LatitudeStdDev.Metres:F2} m";

        [Category("GP2")]
        [DisplayName("Longitude Std Dev")]
        public string LongitudeStdDev => $"{SubBDataSentence.SubBGp2Message.LongitudeStdDev.Metres:F2} m";

        [Category("GP2")]
        [DisplayName("Range To Bottom Std Dev")]
        public string RangeToBottomStdDev => $"{SubBDataSentence.SubBGp2Message.RangeToBottomStdDev.Metres:F2} m";

        [Category("GP2")]
        [DisplayName("Altitude Std Dev")]
        public string AltitudeStdDev => $"{SubBDataSentence.SubBGp2Message.AltitudeStdDev.Metres:F2} m";

        [Category("GP2")]
        [DisplayName("East Speed Std Dev")]
        public string EastSpeedStdDev => $"{SubBDataSentence.SubBGp2Message.EastSpeedStdDev.MetresPerSecond:F2} m/s";

        [Category("GP2")]
        [DisplayName("North Speed Std Dev")]
        public string NorthSpeedStdDev => $"{SubBDataSentence.SubBGp2Message.NorthSpeedStdDev.MetresPerSecond:F2} m/s";

        [Category("GP2")]
        [DisplayName("Vertical Speed Std Dev")]
        public string VerticalSpeedStdDev => $"{SubBDataSentence.SubBGp2Message.VerticalSpeedStdDev.MetresPerSecond:F2} m/s";

        [Category("GP2")]
        [DisplayName("Speed Thru Water Std Dev")]
        public string SpeedThruWaterStdDev => $"{SubBDataSentence.SubBGp2Message.SpeedThruWaterStdDev.MetresPerSecond:F2} m/s";

        [Category("GP2")]
        [DisplayName("Heading Std Dev")]
        public string HeadingStdDev => $"{SubBDataSentence.SubBGp2Message.HeadingStdDev.DecimalDegrees:F2}°";

        [Category("GP2")]
        [DisplayName("Roll Std Dev")]
        public string RollStdDev => $"{SubBDataSentence.SubBGp2Message.RollStdDev.DecimalDegrees:F2}°";

        [Category("GP2")]
        [DisplayName("Pitch Std Dev")]
        public string PitchStdDev => $"{SubBDataSentence.SubBGp2Message.PitchStdDev.DecimalDegrees:F2}°";

        /// <summary>
        /// As with the GP1 velocities, the raw value is printed and labelled m/s without
        /// conversion.
        /// </summary>
        [Category("GP2")]
        [DisplayName("Longitudinal Velocity Std Dev")]
        public string LongitudinalVelocityStdDev => $"{SubBDataSentence.SubBGp2Message.Xv1LongitudinalVelocityStdDev:F2} m/s";

        [Category("GP2")]
        [DisplayName("Transverse Velocity Std Dev")]
        public string TransverseVelocityStdDev => $"{SubBDataSentence.SubBGp2Message.Xv2TransverseVelocityStdDev:F2} m/s";

        /// <summary>
        /// The rate's Value is printed with no unit conversion and labelled °/s.
        /// </summary>
        [Category("GP3")]
        [DisplayName("Heading Rate")]
        public string HeadingRate => $"{SubBDataSentence.SubBGp3Message.HeadingRate.Value:F3} °/s";

        [Category("GP3")]
        [DisplayName("Pitch Rate")]
        public string PitchRate => $"{SubBDataSentence.SubBGp3Message.PitchRate.Value:F3} °/s";

        [Category("GP3")]
        [DisplayName("Roll Rate")]
        public string RollRate => $"{SubBDataSentence.SubBGp3Message.RollRate.Value:F3} °/s";

        /// <summary>
        /// Each acceleration is converted with ToMetersPerSecond2 before formatting, and the text
        /// is built by concatenation rather than interpolation.
        /// </summary>
        [Category("GP3")]
        [DisplayName("Longitudinal Acceleration")]
        public string LongitudinalAcceleration => SubBDataSentence.SubBGp3Message.Xv1LongAcceleration.ToMetersPerSecond2().ToString("F3") + " m/s2";

        [Category("GP3")]
        [DisplayName("Transverse Acceleration")]
        public string TransverseAcceleration => SubBDataSentence.SubBGp3Message.Xv2TransAcceleration.ToMetersPerSecond2().ToString("F3") + " m/s2";

        [Category("GP3")]
        [DisplayName("Vertical Acceleration")]
        public string VerticalAcceleration => SubBDataSentence.SubBGp3Message.Xv3VertAcceleration.ToMetersPerSecond2().ToString("F3") + " m/s2";
    }
}
