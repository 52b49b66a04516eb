/*
 * Shows the wind speed and wind direction of a held NmeaMwd sentence. The speed is converted to
 * knots and formatted with the SpeedPreferences format, and the direction goes through
 * ToDisplayAngleString. Update accepts only another NmeaMwd.
 */
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("NMEA MWD")]
    public class NmeaMwdViewModel : NmeaDataSentenceViewModel
    {
        public NmeaMwdViewModel(DataSentences.NmeaMwd sentence)
            : base(sentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is DataSentences.NmeaMwd sentence)
            {
                DataSentence = sentence;
            }
        }

        [Browsable(false)]
        public override string Name => "NMEA MWD";

        /// <summary>
        /// The cast yields null for any other sentence type, and both getters then throw.
        /// </summary>
        private DataSentences.NmeaMwd NmeaMwd => DataSentence as DataSentences.NmeaMwd;

        [Category("Data")]
        [DisplayName("Wind Speed")]
        public string WindSpeed => NmeaMwd.WindSpeed.ToKnots().ToString(Common.Units.SpeedPreferences.DisplaySpeedFormat);

        [Category("Data")]
        [DisplayName("Wind Direction")]
        public string WindDirection => NmeaMwd.WindAngle.ToDisplayAngleString();
    }
}
