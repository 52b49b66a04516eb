namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;
    using ElleVo.NavViewCore.Observations.DataSentences;

    /// <summary>
    /// Property grid view of a SONDEP depth sentence. It has a single Depth row.
    /// </summary>
    [DisplayName("SONDEP")]
    public class NmeaSonDepViewModel : NmeaDataSentenceViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NmeaSonDepViewModel"/> class.
        /// </summary>
        /// <param name="nmeaHdt">NMEA SONDEP data</param>
        public NmeaSonDepViewModel(NmeaSonDep nmeaHdt)
            : base(nmeaHdt)
        {
        }

        /// <summary>
        /// Updates the view model with observed values
        /// </summary>
        /// <param name="dataSentence">The data sentence.</param>
        public override void Update(DataSentence dataSentence)
        {
            // Only an NmeaSonDep replaces the stored sentence; other types leave the display
            // unchanged.
            var obs = dataSentence as NmeaSonDep;
            if (obs != null)
            {
                this.DataSentence = obs;
            }
        }

        /// <summary>
        /// Gets the name of the data sentence.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [Browsable(false)]
        public override string Name
        {
            get { return "SONDEP"; }
        }

        private NmeaSonDep NmeaSonDep
        {
            get
            {
                return this.DataSentence as NmeaSonDep;
            }
        }

        [Category("Data")]
        [DisplayName("Depth")]
        [Description("Depth in Meters")]
        public ElleVo.Common.Units.Length Depth
        {
            // The description says meters. The Length value carries its own unit when displayed.
            get { return NmeaSonDep.Depth; }
        }
    }
}
