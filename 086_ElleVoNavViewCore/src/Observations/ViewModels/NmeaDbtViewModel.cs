namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;
    using ElleVo.NavViewCore.Observations.DataSentences;

    /// <summary>
    /// Property grid view of a DBT depth below transducer sentence.
    /// </summary>
    [DisplayName("NMEA DBT")]
    class NmeaDbtViewModel : NmeaDataSentenceViewModel
    {
        public NmeaDbtViewModel(NmeaDbt nmeaDbt)
            : base(nmeaDbt)
        {
        }

        /// <summary>
        /// A sentence of another type is ignored, so the view keeps showing the last DBT.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is NmeaDbt nmeaDbt)
            {
                DataSentence = nmeaDbt;
            }
        }

        [Browsable(false)]
        public override string Name => "NMEA DBT";

        private NmeaDbt NmeaDbt => DataSentence as NmeaDbt;

        [Category("Data")]
        [DisplayName("Depth")]
        [Description("Depth below transducer")]
        public string Depth => NmeaDbt.Depth.ToString();
    }
}
