/*
 * Presents the fields of a held NmeaDwa sentence as read-only strings in the "Data" category, for
 * views that use the System.ComponentModel Category, DisplayName and Description attributes. The
 * sentence is passed to the base class at construction. Update swaps it for a newer NmeaDwa, and
 * every getter reads the current one through the private cast, so a view that re-reads its
 * properties sees the latest values. The port and starboard sides each show the same five
 * readings: cycling time, cable count, speed, tension and control mode.
 */
using ElleVo.NavViewCore.Observations.DataSentences;
using System.ComponentModel;

namespace ElleVo.NavViewCore.Observations.ViewModels
{
    [DisplayName("NMEA DWA")]
    public class NmeaDwaViewModel : NmeaDataSentenceViewModel
    {
        public NmeaDwaViewModel(NmeaDwa nmeaDwa)
            : base(nmeaDwa)
        {
        }

        /// <summary>
        /// A sentence of any other type is ignored, so this method never puts a mismatched sentence
        /// in place of the held NmeaDwa.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is NmeaDwa nmeaDwa)
            {
                DataSentence = nmeaDwa;
            }
        }

        /// <summary>
        /// Browsable(false) hides Name from attribute-driven property views, while the override
        /// still supplies the label.
        /// </summary>
        [Browsable(false)]
        public override string Name => "NMEA DWA";

        /// <summary>
        /// The as cast yields null when DataSentence holds another type, and every getter below
        /// then throws NullReferenceException.
        /// </summary>
        private NmeaDwa NmeaDwa => DataSentence as NmeaDwa;

        /// <summary>
        /// Each reading is converted to a fixed unit first and then formatted with a plain
        /// ToString(), so its decimals follow the current culture's default format.
        /// </summary>
        [Category("Data")]
        [DisplayName("Port Engine Time")]
        [Description("Port engine time cycling from 0 to 32000 in milliseconds")]
        public string PortEngineTime => NmeaDwa.PortCableEngineCyclingTime.TotalMilliseconds.ToString();

        [Category("Data")]
        [DisplayName("Port Engine Cable Count")]
        [Description("Port engine cable count in cm")]
        public string PortEngineCableCount => NmeaDwa.PortCableEngineCount.Centimetres.ToString();

        [Category("Data")]
        [DisplayName("Port Engine Cable Speed")]
        [Description("Port engine cable speed in cm/s")]
        public string PortEngineCableSpeed => NmeaDwa.PortCableEngineSpeed.CentimetresPerSecond.ToString();

        [Category("Data")]
        [DisplayName("Port Engine Cable Tension")]
        [Description("Port engine cable tension in kN")]
        public string PortEngineCableTension => NmeaDwa.PortCableEngineForce.KiloNewtons.ToString();

        /// <summary>
        /// The mode is shown through its own ToString(), with no unit conversion.
        /// </summary>
        [Category("Data")]
        [DisplayName("Port Engine Control Flag")]
        [Description("Port engine control flag")]
        public string PortEngineControlFlag => NmeaDwa.PortCableEngineMode.ToString();

        /// <summary>
        /// The starboard properties mirror the port ones above, reading the Stbd fields with the
        /// same unit conversions.
        /// </summary>
        [Category("Data")]
        [DisplayName("Stbd Engine Time")]
        [Description("Starboard engine time cycling from 0 to 32000 in milliseconds")]
        public string StbdEngineTime => NmeaDwa.StbdCableEngineCyclingTime.TotalMilliseconds.ToString();

        [Category("Data")]
        [DisplayName("Stbd Engine Cable Count")]
        [Description("Starboard engine cable count in cm")]
        public string StbdEngineCableCount => NmeaDwa.StbdCableEngineCount.Centimetres.ToString();

        [Category("Data")]
        [DisplayName("Stbd Engine Cable Speed")]
        [Description("Starboard engine cable speed in cm/s")]
        public string StbdEngineCableSpeed => NmeaDwa.StbdCableEngineSpeed.CentimetresPerSecond.ToString();

        [Category("Data")]
        [DisplayName("Stbd Engine Cable Tension")]
        [Description("Starboard engine cable tension in kN")]
        public string StbdEngineCableTension => NmeaDwa.StbdCableEngineForce.KiloNewtons.ToString();

        [Category("Data")]
        [DisplayName("Stbd Engine Control Flag")]
        [Description("Starboard engine control flag")]
        public string StbdEngineControlFlag => NmeaDwa.StbdCableEngineMode.ToString();

    }
}
