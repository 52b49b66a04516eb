/*
 * Presents a PASHR attitude sentence as rows of heading, pitch and roll with their accuracies,
 * plus heave, fix quality and INS status. Update swaps in a newer sentence only when it is a
 * PashrDataSentence. Every getter reads through the Pashr cast, so the rows show the latest
 * sentence that was accepted.
 */
using System.ComponentModel;
using ElleVo.Common.Helpers;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
	[DisplayName("PASHR")]
	internal class PashrViewModel : NmeaDataSentenceViewModel
	{
		private const string GpsQualityFlagDescription = "GPS Quality:\r\n0 = No Position\r\n1 = Non-RTK fixed integer positions\r\n2 = RTK fixed integer position";

		private const string InsStatusDescription = "INS Status:\r\n0 = Pre-Alignment INS Status\r\n1 = Post-Alignment INS Status";

        public PashrViewModel(PashrDataSentence pashr) : base(pashr)
        {}

		/// <summary>
		/// A sentence of any other type is ignored, and the previous PASHR data stays on show.
		/// </summary>
		public override void Update(DataSentence dataSentence)
		{
			if (dataSentence is PashrDataSentence pashrDataSentence)
			{
                DataSentence = pashrDataSentence;
			}
		}

		[Browsable(false)]
		public override string Name => "PASHR";

        /// <summary>
        /// The as-cast yields null for any other sentence type; the getters below rely on
        /// DataSentence holding a PashrDataSentence.
        /// </summary>
        private PashrDataSentence Pashr => DataSentence as PashrDataSentence;


        #region NMEA Sentence Properties

        [Category("Data")]
		[DisplayName("Time of Day (UTC)")]
		public string UtcTimeOfDay => Pashr.UtcTimeOfDay.ToString();

        [Category("Data")]
		public string Heading => Pashr.Heading.ToString();

        [Category("Data")]
		public string HeadingAccuracy => Pashr.HeadingAccuracy.ToString();


		[Category("Data")]
		public string Pitch => Pashr.Pitch.ToString();

        [Category("Data")]
		public string PitchAccuracy => Pashr.PitchAccuracy.ToString();


		[Category("Data")]
		public string Roll => Pashr.Roll.ToString();

        [Category("Data")]
		public string RollAccuracy => Pashr.RollAccuracy.ToString();


		[Category("Data")]
		public string Heave => Pashr.Heave.ToString();

        /// <summary>
        /// The flags are shown as numeric text; the description maps 0, 1 and 2 to their GPS
        /// quality meanings.
        /// </summary>
        [Category("Data")]
		[DisplayName("Fix Quality")]
		[Description("GPS Quality:\r\n0 = No Position\r\n1 = Non-RTK fixed integer positions\r\n2 = RTK fixed integer position")]
		public string FixQuality => Pashr.GpsQualityFlag.ToString();

        [Category("Data")]
		[DisplayName("INS Status")]
		[Description("INS Status:\r\n0 = Pre-Alignment INS Status\r\n1 = Post-Alignment INS Status")]
		public string InsStatus => Pashr.InsStatusFlag.ToString();

        #endregion


	}
}
