/*
 * Shows the heading, pitch and roll of a held NmeaHpr sentence as display strings, each formatted
 * by ToDisplayAngleString. Update replaces the sentence only when it is given another NmeaHpr, and
 * the getters read whichever one is currently held.
 */
using ElleVo.NavViewCore.Observations.DataSentences;
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("NMEA HPR")]
    public class NmeaHprViewModel : NmeaDataSentenceViewModel
    {
        public NmeaHprViewModel(NmeaHpr nmeaHpr)
            : base(nmeaHpr)
        {
        }

        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is NmeaHpr nmeaHpr)
            {
                DataSentence = nmeaHpr;
            }
        }

        [Browsable(false)]
        public override string Name => "NMEA HPR";

        /// <summary>
        /// This is null when the held sentence is of another type, in which case all three getters
        /// throw.
        /// </summary>
        private NmeaHpr NmeaHpr => DataSentence as NmeaHpr;

        [Category("Data")]
        [DisplayName("Heading")]
        [Description("Heading in degrees")]
        public string Heading => NmeaHpr.Heading.ToDisplayAngleString();

        [Category("Data")]
        [DisplayName("Pitch")]
        [Description("Pitch in degrees")]
        public string Pitch => NmeaHpr.Pitch.ToDisplayAngleString();

        [Category("Data")]
        [DisplayName("Roll")]
        [Description("Roll in degrees")]
        public string Roll => NmeaHpr.Roll.ToDisplayAngleString();
    }
}
