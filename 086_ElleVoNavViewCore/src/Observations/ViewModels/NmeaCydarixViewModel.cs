using ElleVo.Common.Units;
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("NMEA CYDARIX")]
    public class NmeaCydarixViewModel : NmeaDataSentenceViewModel
    {
        public NmeaCydarixViewModel(DataSentences.NmeaCydarix sentence)
            : base(sentence)
        {
        }

        /// <summary>
        /// Only an NmeaCydarix replaces the held sentence; other types leave the view unchanged.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is DataSentences.NmeaCydarix sentence)
            {
                DataSentence = sentence;
            }
        }

        [Browsable(false)]
        public override string Name => "NMEA CYDARIX";

        /// <summary>
        /// This is null if the held sentence is not an NmeaCydarix, which would make every getter below
        /// throw.
        /// </summary>
        private DataSentences.NmeaCydarix NmeaCydarix => DataSentence as DataSentences.NmeaCydarix;

        [Category("Data")]
        [DisplayName("Wind Speed")]
        public string WindSpeed => NmeaCydarix.WindSpeed.ToKnots().ToString(Common.Units.SpeedPreferences.DisplaySpeedFormat);

        [Category("Data")]
        [DisplayName("Wind Direction")]
        public string WindDirection => NmeaCydarix.WindAngle.ToDisplayAngleString();

        [Category("Data")]
        [DisplayName("Reference")]
        public string Reference => NmeaCydarix.Reference.ToString();

        /// <summary>
        /// Bindings use the name FixQuality while the grid label reads IsValid. Renaming either
        /// side affects only that side.
        /// </summary>
        [Category("Data")]
        [DisplayName("IsValid")]
        public string FixQuality => NmeaCydarix.IsValid.ToString();
    }
}
