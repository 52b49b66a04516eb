namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using ElleVo.NavViewCore.Observations.DataSentences;

    /// <summary>
    /// Property grid view of a GRS range residuals sentence.
    /// </summary>
    [DisplayName("NMEA GRS")]
    class NmeaGrsViewModel : NmeaDataSentenceViewModel
    {
        public NmeaGrsViewModel(NmeaGrs nmeaGrs)
            : base(nmeaGrs)
        {
        }

        /// <summary>
        /// A sentence of another type is ignored, so the view keeps showing the last GRS.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is NmeaGrs nmeaGrs)
            {
                DataSentence = nmeaGrs;
            }
        }

        [Browsable(false)]
        public override string Name => "NMEA GRS";

        private NmeaGrs NmeaGrs => DataSentence as NmeaGrs;

        [Category("Data")]
        [DisplayName("UTC Time of Day")]
        public string UtcTimeOfDay => NmeaGrs.UtcTimeOfDay.ToString();

        [Category("Data")]
        [DisplayName("Recomputed")]
        [Description("Residuals recomputed after the GGA position was computed")]
        public string IsRecomputed => NmeaGrs.IsRecomputed.ToString();

        /// <summary>
        /// The residuals in metres, in the satellite order of the GSA sentence.
        /// </summary>
        [Category("Data")]
        [DisplayName("Range Residuals")]
        [Description("Range residuals in metres, in the satellite order of GSA")]
        public string RangeResiduals => NmeaGrs.RangeResiduals == null
            ? string.Empty
            : string.Join(", ", NmeaGrs.RangeResiduals.Select(r => r.ToString("0.0", CultureInfo.InvariantCulture)));
    }
}
