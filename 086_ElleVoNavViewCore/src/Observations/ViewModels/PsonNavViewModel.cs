/*
 * Lays out a PSONNAV navigation sentence as rows grouped into position, error ellipse, depth,
 * orientation, velocity and sensor status. Update accepts only PsonNav instances and otherwise
 * keeps the last one. Every getter goes through the PsonNav cast, so values are read fresh from
 * the current sentence. Status fields are passed through as the sentence's letters, while numbers
 * are turned into text with ToString.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("PSONNAV")]
    internal class PsonNavViewModel : NmeaDataSentenceViewModel
	{
        public PsonNavViewModel(PsonNav psonNav) : base(psonNav)
        {}

		/// <summary>
		/// The type check guards the swap: any other DataSentence type leaves the current PsonNav
		/// in place.
		/// </summary>
		public override void Update(DataSentence dataSentence)
		{
			if (dataSentence is PsonNav psonNav)
			{
                DataSentence = psonNav;
			}
		}

		[Browsable(false)]
		public override string Name => "NMEA PSONNAV";

        /// <summary>
        /// Returns null if DataSentence is not a PsonNav; the getters below depend on Update
        /// storing only this type.
        /// </summary>
        private PsonNav PsonNav => DataSentence as PsonNav;


        #region NMEA Sentence Properties
        // Position
        [Category("Position")]
		[DisplayName("Time of Day (UTC)")]
		public string UtcTimeOfDay => PsonNav.UtcTimeOfDay.ToString();

        [Category("Position")]
		public string Latitude => PsonNav.Latitude.ToString();

        [Category("Position")]
		public string Longitude => PsonNav.Longitude.ToString();

        /// <summary>
        /// Attribute arguments must be compile-time constants, which is why statusFlag and
        /// sensorStatus are const fields; C# allows them to be declared after their use.
        /// </summary>
        [Category("Position")]
		[Description(statusFlag)]
		public string PositionStatus => PsonNav.PositionStatus;


		// Error Ellipse
		[Category("Error Ellipse")]
		[DisplayName("Major")]
		public string ErrorEllipseMajor => PsonNav.ErrorEllipseMajor.ToString();

        [Category("Error Ellipse")]
		[DisplayName("Minor")]
		public string ErrorEllipseMinor => PsonNav.ErrorEllipseMinor.ToString();

        [Category("Error Ellipse")]
		[DisplayName("Direction")]
		public string ErrorEllipseDirection => PsonNav.ErrorEllipseDirection.ToString();


		// Depth
		[Category("Depth")]
		[DisplayName("Depth")]
		public string Depth => PsonNav.Depth.ToString();

		/// <summary>
		/// Several rows share the label Std Dev and are told apart only by their Depth, Orientation
		/// or Velocity category.
		/// </summary>
		[Category("Depth")]
		[DisplayName("Std Dev")]
		public string DepthStdDev => PsonNav.DepthStdDev.ToString();


		// Orientation
		[Category("Orientation")]
		public string Roll => PsonNav.Roll.ToString();

        [Category("Orientation")]
		public string Pitch => PsonNav.Pitch.ToString();

        [Category("Orientation")]
		public string Heading => PsonNav.Heading.ToString();

        [Category("Orientation")]
		[DisplayName("Std Dev")]
		public string HeadingStdDev => PsonNav.HeadingStdDev.ToString();

        [Category("Orientation")]
		[DisplayName("Status")]
		[Description(statusFlag)]
		public string OrientationStatus => PsonNav.OrientationStatus;


		// Velocity
		[Category("Velocity")]
		[DisplayName("North")]
		public string NorthVelocity => PsonNav.NorthVelocity.ToString();

        [Category("Velocity")]
		[DisplayName("East")]
		public string EastVelocity => PsonNav.EastVelocity.ToString();

        [Category("Velocity")]
		[DisplayName("Down")]
		public string DownVelocity => PsonNav.DownVelocity.ToString();

        /// <summary>
        /// This row reads HorizVelocityStdDev, the horizontal value, under the shared Std Dev
        /// label.
        /// </summary>
        [Category("Velocity")]
		[DisplayName("Std Dev")]
		public string HorizVelocityStdDev => PsonNav.HorizVelocityStdDev.ToString();

        [Category("Velocity")]
		[DisplayName("Status")]
		[Description(statusFlag)]
		public string VelocityStatus => PsonNav.VelocityStatus;


		// Sensor
		[Category("Sensor")]
		[DisplayName("Status")]
		[Description(sensorStatus)]
		public string SensorStatus => PsonNav.SensorStatus;

        #endregion

        private const string statusFlag = " A – Valid \r\nV – Invalid";

		/// <summary>
		/// Help text for the sensor status row, pairing each sensor with an upper-case and a
		/// lower-case letter; AINS has no lower-case letter.
		/// </summary>
		private const string sensorStatus =
			"Fix quality:\r\n" +
			" AHRS\t‘A’\t‘a’\r\n" +
			" LBL\t‘B’\t‘b’\r\n" +
			" Depth ‘D’\t‘d’\r\n" +
			" GNSS\t‘G’\t‘g’\r\n" +
			" AINS\t‘I’\tN/A\r\n" +
			" ZMD\t‘M’\t‘m’\r\n" +
			" DVL\t‘V’\t‘v’\r\n" +
			" USBL\t ‘U’\t‘u’ \r\n" +
			" SUSBL\t‘S’\t‘s’\r\n" +
			" XPOS\t‘X’\t‘x’\r\n" +
			" ZUPT\t‘Z’\t‘z’";
	}
}
