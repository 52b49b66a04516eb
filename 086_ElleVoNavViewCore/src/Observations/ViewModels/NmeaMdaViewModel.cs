/*
 * Formats the weather fields of a held NmeaMda sentence for display. Wind speed is shown in knots,
 * the wind angle as a display angle, and the temperatures through ToCelcius. Each uses the shared
 * format settings in SpeedPreferences and TemperaturePreferences, so every view using those
 * settings renders the values alike. Update accepts only another NmeaMda.
 */
using System.ComponentModel;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("NMEA MDA")]
    public class NmeaMdaViewModel : NmeaDataSentenceViewModel
    {
        public NmeaMdaViewModel(DataSentences.NmeaMda sentence)
            : base(sentence)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is DataSentences.NmeaMda sentence)
            {
                DataSentence = sentence;
            }
        }

        [Browsable(false)]
        public override string Name => "NMEA MDA";

        /// <summary>
        /// The getters below throw if the held sentence is not an NmeaMda, because this cast then
        /// returns null.
        /// </summary>
        private DataSentences.NmeaMda NmeaMda => DataSentence as DataSentences.NmeaMda;

        [Category("Data")]
        [DisplayName("Wind Speed")]
        public string WindSpeed => NmeaMda.WindSpeed.ToKnots().ToString(SpeedPreferences.DisplaySpeedFormat);

        [Category("Data")]
        [DisplayName("Wind Direction")]
        public string WindDirection => NmeaMda.WindAngle.ToDisplayAngleString();

        /// <summary>
        /// Air temperature, water temperature and dew point share one TemperaturePreferences
        /// format, so changing that format changes all three.
        /// </summary>
        [Category("Data")]
        [DisplayName("Air Temperature")]
        public string AirTemperature => NmeaMda.AirTemperature.ToCelcius().ToString(TemperaturePreferences.DisplayTemperatureFormat);

        [Category("Data")]
        [DisplayName("Water Temperature")]
        public string WaterTemperature => NmeaMda.WaterTemperature.ToCelcius().ToString(TemperaturePreferences.DisplayTemperatureFormat);

        [Category("Data")]
        [DisplayName("Dew Point")]
        public string DewPoint => NmeaMda.DewPoint.ToCelcius().ToString(TemperaturePreferences.DisplayTemperatureFormat);

        /// <summary>
        /// "N2" gives two decimals with group separators in the current culture; for example,
        /// 45.678 becomes "45.68".
        /// </summary>
        [Category("Data")]
        [DisplayName("Relative Humidity")]
        public string RelativeHumidity => NmeaMda.RelativeHumidity.ToString("N2");

        [Category("Data")]
        [DisplayName("Absolute Humidity")]
        public string AbsoluteHumidity => NmeaMda.AbsoluteHumidity.ToString("N2");

    }
}
