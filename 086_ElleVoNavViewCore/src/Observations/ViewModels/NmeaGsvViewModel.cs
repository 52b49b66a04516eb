namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;
    using System.Linq;
    using ElleVo.NavViewCore.Observations.DataSentences;

    /// <summary>
    /// Property grid view of GSV satellites in view sentences: one line per satellite with PRN,
    /// elevation, azimuth and SNR.
    /// </summary>
    [DisplayName("NMEA GSV")]
    class NmeaGsvViewModel : NmeaDataSentenceViewModel
    {
        public NmeaGsvViewModel(NmeaGsv nmeaGsv)
            : base(nmeaGsv)
        {
        }

        /// <summary>
        /// A sentence of another type is ignored, so the view keeps showing the last GSV.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is NmeaGsv nmeaGsv)
            {
                DataSentence = nmeaGsv;
            }
        }

        [Browsable(false)]
        public override string Name => "NMEA GSV";

        private NmeaGsv NmeaGsv => DataSentence as NmeaGsv;

        [Category("Data")]
        [DisplayName("Constellation")]
        public string Constellation => NmeaGsv.Constellation.ToString();

        [Category("Data")]
        [DisplayName("Satellites in View")]
        public string NumSatellitesInView => NmeaGsv.NumSatellitesInView.ToString();

        [Category("Data")]
        [DisplayName("Satellites")]
        [Description("PRN: elevation, azimuth, SNR")]
        public string Satellites => NmeaGsv.SatelliteInfo == null
            ? string.Empty
            : string.Join("; ", NmeaGsv.SatelliteInfo.Select(s =>
                $"{s.Prn}: {s.Elevation.ToDisplayAngleString()}, {s.Azimuth.ToDisplayAngleString()}, {s.Snr:0}"));
    }
}
