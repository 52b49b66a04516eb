/*
 * Shows a GGA position fix as read-only string properties, which a property grid groups into Data
 * and Quality by their Category attributes. Each getter reads the current sentence through the
 * NmeaGga cast, so the values follow whatever the constructor or the last accepted Update stored.
 * Numbers become text in the current culture, and the position rows fall back to an empty string
 * when there is no 2D position.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;

    /// <summary>
    /// Property grid view of a GGA position fix sentence, with the acceptance state of the
    /// quality fields.
    /// </summary>
    [DisplayName("NMEA GGA")]
    class NmeaGgaViewModel : NmeaDataSentenceViewModel
    {
        public NmeaGgaViewModel(NmeaGga nmeaGga)
            : base(nmeaGga)
        {
        }

        /// <summary>
        /// A sentence of another type is ignored, so the view keeps showing the last GGA.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is NmeaGga nmeaGga)
            {
                DataSentence = nmeaGga;
            }
        }

        [Browsable(false)]
        public override string Name => "NMEA GGA";

        /// <summary>
        /// In this class only NmeaGga objects are ever stored, by the constructor and by Update, so
        /// this cast gives the getters below the current sentence rather than null.
        /// </summary>
        private NmeaGga NmeaGga => DataSentence as NmeaGga;

        [Category("Data")]
        [DisplayName("UTC Time of Day")]
        public string UtcTimeOfDay => NmeaGga.UtcTimeOfDay.ToString();

        /// <summary>
        /// When Geographic2D is null, this row and Longitude show an empty string instead of
        /// throwing.
        /// </summary>
        [Category("Data")]
        [DisplayName("Latitude")]
        public string Latitude => NmeaGga.Geographic2D?.Lat.ToString() ?? string.Empty;

        [Category("Data")]
        [DisplayName("Longitude")]
        public string Longitude => NmeaGga.Geographic2D?.Lon.ToString() ?? string.Empty;

        [Category("Data")]
        [DisplayName("Altitude")]
        [Description("Altitude above mean sea level (geoid)")]
        public string Altitude => NmeaGga.Altitude.ToString();

        [Category("Data")]
        [DisplayName("Height of Geoid")]
        [Description("Height of the geoid above the WGS84 ellipsoid")]
        public string HeightOfGeoid => NmeaGga.HeightOfGeoid.ToString();

        [Category("Quality")]
        [DisplayName("Fix Quality")]
        public string FixQuality => NmeaGga.FixQuality.ToString();

        [Category("Quality")]
        [DisplayName("Fix Quality Accepted")]
        public string FixQualityAccepted => NmeaGga.FixQualityAccepted.ToString();

        [Category("Quality")]
        [DisplayName("Number of Satellites")]
        public string NumSats => NmeaGga.NumSats.ToString();

        [Category("Quality")]
        [DisplayName("Number of Satellites Accepted")]
        public string NumSatsAccepted => NmeaGga.NumSatsAccepted.ToString();

        /// <summary>
        /// One decimal place, so an HDOP of 0.87 shows as 0.9.
        /// </summary>
        [Category("Quality")]
        [DisplayName("HDOP")]
        public string Hdop => NmeaGga.Hdop.ToString("0.0");

        [Category("Quality")]
        [DisplayName("HDOP Accepted")]
        public string HdopAccepted => NmeaGga.HdopAccepted.ToString();

        /// <summary>
        /// Shown as total seconds with one decimal and a unit, so an age of 2500 ms reads "2.5 s".
        /// </summary>
        [Category("Quality")]
        [DisplayName("DGPS Age")]
        public string DgpsAge => NmeaGga.DgpsAge.TotalSeconds.ToString("0.0") + " s";

        [Category("Quality")]
        [DisplayName("DGPS Age Accepted")]
        public string DgpsAgeAccepted => NmeaGga.DgpsAgeAccepted.ToString();

        [Category("Quality")]
        [DisplayName("DGPS Reference Station")]
        public string DgpsRefStationId => NmeaGga.DgpsRefStationId;
    }
}
