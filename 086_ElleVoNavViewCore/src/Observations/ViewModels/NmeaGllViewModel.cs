namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;

    /// <summary>
    /// Property grid view of a GLL geographic position sentence.
    /// </summary>
    [DisplayName("NMEA GLL")]
    class NmeaGllViewModel : NmeaDataSentenceViewModel
    {
        public NmeaGllViewModel(NmeaGll nmeaGll)
            : base(nmeaGll)
        {
        }

        /// <summary>
        /// A sentence of another type is ignored, so the view keeps showing the last GLL.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is NmeaGll nmeaGll)
            {
                DataSentence = nmeaGll;
            }
        }

        [Browsable(false)]
        public override string Name => "NMEA GLL";

        private NmeaGll NmeaGll => DataSentence as NmeaGll;

        [Category("Data")]
        [DisplayName("UTC Time of Day")]
        public string UtcTimeOfDay => NmeaGll.UtcTimeOfDay.ToString();

        [Category("Data")]
        [DisplayName("Latitude")]
        public string Latitude => NmeaGll.Geographic2D?.Lat.ToString() ?? string.Empty;

        [Category("Data")]
        [DisplayName("Longitude")]
        public string Longitude => NmeaGll.Geographic2D?.Lon.ToString() ?? string.Empty;

        [Category("Data")]
        [DisplayName("Fix Quality")]
        public string FixQuality => NmeaGll.FixQuality.ToString();
    }
}
