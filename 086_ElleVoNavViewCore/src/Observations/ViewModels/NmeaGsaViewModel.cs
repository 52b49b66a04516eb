/*
 * Shows a GSA sentence as string properties in a single Data category of a property grid. Each
 * getter reads the sentence stored by the constructor or by the last Update that received a GSA.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;
    using ElleVo.NavViewCore.Observations.DataSentences;

    /// <summary>
    /// Property grid view of a GSA DOP and active satellites sentence.
    /// </summary>
    [DisplayName("NMEA GSA")]
    class NmeaGsaViewModel : NmeaDataSentenceViewModel
    {
        public NmeaGsaViewModel(NmeaGsa nmeaGsa)
            : base(nmeaGsa)
        {
        }

        /// <summary>
        /// A sentence of another type is ignored, so the view keeps showing the last GSA.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is NmeaGsa nmeaGsa)
            {
                DataSentence = nmeaGsa;
            }
        }

        [Browsable(false)]
        public override string Name => "NMEA GSA";

        private NmeaGsa NmeaGsa => DataSentence as NmeaGsa;

        [Category("Data")]
        [DisplayName("Auto Select 2D/3D")]
        public string AutoSelect2Dor3D => NmeaGsa.AutoSelect2Dor3D.ToString();

        [Category("Data")]
        [DisplayName("Fix Type")]
        public string FixType => NmeaGsa.FixType.ToString();

        [Category("Data")]
        [DisplayName("Number of Satellites")]
        public string NumSats => NmeaGsa.NumSats.ToString();

        /// <summary>
        /// A null list becomes an empty string; otherwise the items are joined with a comma and a
        /// space, so satellites 4, 7 and 12 give "4, 7, 12".
        /// </summary>
        [Category("Data")]
        [DisplayName("Satellites Used")]
        public string SatellitesUsed => NmeaGsa.SatellitesUsed == null ? string.Empty : string.Join(", ", NmeaGsa.SatellitesUsed);

        /// <summary>
        /// PDOP, HDOP and VDOP share a one-decimal format in the current culture, so 1.84 shows as
        /// 1.8.
        /// </summary>
        [Category("Data")]
        [DisplayName("PDOP")]
        public string Pdop => NmeaGsa.Pdop.ToString("0.0");

        [Category("Data")]
        [DisplayName("HDOP")]
        public string Hdop => NmeaGsa.Hdop.ToString("0.0");

        [Category("Data")]
        [DisplayName("VDOP")]
        public string Vdop => NmeaGsa.Vdop.ToString("0.0");
    }
}
