namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;

    /// <summary>
    /// Property grid view of an HDT true heading sentence.
    /// </summary>
    [DisplayName("NMEA HDT")]
    class NmeaHdtViewModel : NmeaDataSentenceViewModel
    {
        public NmeaHdtViewModel(NmeaHdt nmeaHdt)
            : base(nmeaHdt)
        {
        }

        /// <summary>
        /// A sentence of another type is ignored, so the view keeps showing the last HDT.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is NmeaHdt nmeaHdt)
            {
                DataSentence = nmeaHdt;
            }
        }

        [Browsable(false)]
        public override string Name => "NMEA HDT";

        private NmeaHdt NmeaHdt => DataSentence as NmeaHdt;

        [Category("Data")]
        [DisplayName("Heading")]
        [Description("True heading")]
        public string Heading => NmeaHdt.Heading.ToDisplayAngleString();

        [Category("Data")]
        [DisplayName("σ Heading")]
        public string SigmaHeading => NmeaHdt.SigmaHeading.ToDisplayAngleString();
    }
}
