/*
 * Exposes a PTNL AVR sentence to a property grid as formatted strings under the Data category:
 * time of day, yaw and tilt in decimal degrees, range, fix quality, PDOP and satellite count. Name
 * is hidden from the grid with Browsable(false). Update accepts only NmeaPtnlAvr instances and
 * stores them in the base class DataSentence. The private typed accessor casts that value back on
 * every property read.
 */
namespace ElleVo.NavViewCore.Observations.ViewModels
{
    using System.ComponentModel;

    [DisplayName("PTNL AVR")]
    public class NmeaPtnlAvrViewModel : NmeaDataSentenceViewModel
    { 
        private const string PtnlFixQualityDescription =
            "Fix quality:\r\n" +
            "0 = Unavailable\r\n" +
            "1 = Autonomous\r\n" +
            "2 = RTK Float\r\n" +
            "3 = RTK Fix\r\n" +
            "4 = DGPS";
        /// <summary>
        /// Initializes a new instance of the <see cref="NmeaPtnlAvrViewModel"/> class.
        /// </summary>
        /// <param name="nmeaPtnlAvr">The NMEA PTNL AVR datasentence.</param>
        public NmeaPtnlAvrViewModel(NmeaPtnlAvr nmeaPtnlAvr)
            : base(nmeaPtnlAvr)
        { 
        }

        /// <summary>
        /// Updates the view model with observed values
        /// </summary>
        /// <param name="dataSentence">The data sentence.</param>
        public override void Update(DataSentence dataSentence)
        {
            // A sentence of any other type, or null, is ignored, so the view keeps showing the
            // last AVR sentence.
            var obs = dataSentence as NmeaPtnlAvr;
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
            get { return "PTNL AVR"; }
        }

        private NmeaPtnlAvr NmeaPtnlAvr
        {
            get { return this.DataSentence as NmeaPtnlAvr; }
        }

        [Category("Data")]
        [DisplayName("Time of Day(UTC)")]
        public string UtcTimeOfDay
        {
            // Formats the time of day with the general "g" format specifier.
            get { return this.NmeaPtnlAvr.UtcTimeOfDay.ToString("g"); }
        }

        [Category("Data")]
        [DisplayName("Yaw")]
        public string Yaw
        {
            // Yaw and tilt are rounded to four decimal places, so 123.456789 degrees shows as
            // "123.4568". The decimal separator follows the current culture.
            get { return this.NmeaPtnlAvr.Yaw.DecimalDegrees.ToString("0.0000"); }
        }

        [Category("Data")]
        [DisplayName("Tilt")]
        public string Tilt
        {
            get { return this.NmeaPtnlAvr.Tilt.DecimalDegrees.ToString("0.0000"); }
        }

        [Category("Data")]
        [DisplayName("Range")]
        public string Range
        {
            // Range is rounded to three decimals, so 15.23456 becomes "15.235".
            get { return this.NmeaPtnlAvr.Range.ToString("0.000"); }
        }

        [Category("Data")]
        [DisplayName("Fix Quality")]
        [Description(
            "Fix quality:\r\n" +
            "0 = Unavailable\r\n" +
            "1 = Autonomous\r\n" +
            "2 = RTK Float\r\n" +
            "3 = RTK Fix\r\n" +
            "4 = DGPS")]
        public string PtnlFixQuality
        {
            // The raw code is shown here; its meaning is given by the Description text on this
            // property.
            get { return this.NmeaPtnlAvr.PtnlFixQuality.ToString(); }
        }

        [Category("Data")]
        [DisplayName("PDOP")]
        public string Pdop
        {
            get { return this.NmeaPtnlAvr.Pdop.ToString(); }
        }

        [Category("Data")]
        [DisplayName("# Satellites")]
        public string NumberOfSvs
        {
            get { return this.NmeaPtnlAvr.NumberOfSvs.ToString(); }
        }
    }
}
