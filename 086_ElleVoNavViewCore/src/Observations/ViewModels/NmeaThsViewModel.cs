/*
 * Shows an NMEA THS sentence as two rows: the heading, formatted with ToDisplayAngleString, and
 * the mode indicator as text. Update keeps only NmeaThs sentences in the base DataSentence. The
 * private accessor casts it back for each row, and Name is hidden from the grid.
 */
using System.ComponentModel;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    /// <summary>
    /// ViewModel for the NMEA THS Data Sentence
    /// </summary>
    [DisplayName("NMEA THS")]
    public class NmeaThsViewModel : NmeaDataSentenceViewModel
    {
        public NmeaThsViewModel(NmeaThs nmeaThs) 
            : base(nmeaThs)
        {
        }

        /// <summary>
        /// Null or any non-THS sentence leaves the current one displayed.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            var obs = dataSentence as NmeaThs;
            if (obs != null)
            {
                this.DataSentence = obs;
            }
        }

        [Browsable(false)]
        public override string Name
        {
            get { return "NMEA THS"; }
        }

        private NmeaThs NmeaThs
        {
            get
            {
                return  this.DataSentence as NmeaThs;
            }
        }

        [Category("Data")]
        [DisplayName("Heading")]
        [Description("Heading in degrees")]
        public string Heading
        {
            get { return NmeaThs.Heading.ToDisplayAngleString(); }
        }

        [Category("Data")]
        [DisplayName("Mode")]
        [Description("Heading mode indicator")]
        public string Mode
        {
            // The mode indicator is shown through ToString with no translation.
            get { return NmeaThs.Mode.ToString(); }
        }
    }
}
