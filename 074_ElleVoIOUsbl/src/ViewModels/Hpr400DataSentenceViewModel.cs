/*
 * Presents a decoded HPR 400 USBL sentence as read-only string properties for a property-grid
 * style view. The constructor hands the typed sentence to the base view model. Every getter reads
 * through a private accessor that casts the base DataSentence back to Hpr400DataSentence, so
 * values come from whichever sentence is current when the property is read. Update swaps in a new
 * sentence only when it is an HPR 400 one. The System.ComponentModel attributes sort the fields
 * into Data, Operational and Status categories, each with its own display label.
 */
using System.ComponentModel;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.ViewModels
{
    /// <summary>
    /// The class-level DisplayName gives type-descriptor consumers such as a property grid the same
    /// HPR 400 label that Name returns.
    /// </summary>
    [DisplayName("HPR 400")]
    public class Hpr400DataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// Typing the parameter as Hpr400DataSentence makes the cast in the private accessor
        /// succeed for the first sentence, and Update below keeps it succeeding by accepting no
        /// other sentence type.
        /// </summary>
        public Hpr400DataSentenceViewModel(Hpr400DataSentence usblBinaryDataSentence)
            : base(usblBinaryDataSentence)
        {
        }

        /// <summary>
        /// Browsable(false) keeps Name out of the property grid, since the class DisplayName
        /// already labels the view; the fixed string does not depend on sentence content.
        /// </summary>
        [Browsable(false)]
        public override string Name
        {
            get
            {
                return "HPR 400";
            }
        }

        /// <summary>
        /// The 'as' yields null instead of throwing if the base holds another sentence type; the
        /// getters below dereference it directly and rely on the constructor and Update keeping the
        /// stored sentence an HPR 400 one.
        /// </summary>
        private Hpr400DataSentence Hpr400DataSentence
        {
            get { return DataSentence as Hpr400DataSentence; }
        }

        /// <summary>
        /// Each Data field passes the sentence's string through unchanged, with no parsing or unit
        /// conversion here; raw and filtered X/Y/Z are separate properties, so measured and
        /// filtered positions can be compared side by side.
        /// </summary>
        [Category("Data"), DisplayName("Tp Code"), Description("Transponder code")]
        public string TpCode
        {
            get { return Hpr400DataSentence.Id; }
        }

        [Category("Data"), DisplayName("Raw X"), Description("Measured X value")]
        public string XRaw
        {
            get { return Hpr400DataSentence.XRaw; }
        }

        [Category("Data"), DisplayName("Raw Y"), Description("Measured Y value")]
        public string YRaw
        {
            get { return Hpr400DataSentence.YRaw; }
        }

        [Category("Data"), DisplayName("Raw Z"), Description("Measured Z value")]
        public string ZRaw
        {
            get { return Hpr400DataSentence.ZRaw; }
        }

        [Category("Data"), DisplayName("Filtered X"), Description("Filtered X value")]
        public string XFiltered
        {
            get { return Hpr400DataSentence.XFiltered; }
        }

        [Category("Data"), DisplayName("Filtered Y"), Description("Filtered Y value")]
        public string YFiltered
        {
            get { return Hpr400DataSentence.YFiltered; }
        }

        [Category("Data"), DisplayName("Filtered Z"), Description("Filtered Z value")]
        public string ZFiltered
        {
            get { return Hpr400DataSentence.ZFiltered; }
        }

        [Category("Data"), DisplayName("Slant Range"), Description("Slant range")]
        public string SlantRange
        {
            get { return Hpr400DataSentence.SlantRange; }
        }

        [Category("Data"), DisplayName("Std. Dev."), Description("Standard deviation")]
        public string StandardDeviation
        {
            get { return Hpr400DataSentence.StdDev; }
        }

        [Category("Data"), DisplayName("Vessel Course"), Description("Vessel course")]
        public string VesselCourse
        {
            get { return Hpr400DataSentence.VesselCourse; }
        }

        [Category("Data"), DisplayName("Vessel Roll"), Description("Vessel roll")]
        public string VesselRoll
        {
            get { return Hpr400DataSentence.VesselRoll; }
        }

        [Category("Data"), DisplayName("Vessel Pitch"), Description("Vessel pitch")]
        public string VesselPitch
        {
            get { return Hpr400DataSentence.VesselPitch; }
        }

        /// <summary>
        /// The Operational fields read the sentence's Hpr-prefixed members, so renaming those
        /// members on Hpr400DataSentence breaks these getters.
        /// </summary>
        [Category("Operational"), DisplayName("Operation Mode"), Description("USBL operation mode")]
        public string OperationMode
        {
            get { return Hpr400DataSentence.HprOperationMode; }
        }

        [Category("Operational"), DisplayName("Sync Mode"), Description("USBL synchronization mode")]
        public string SyncMode
        {
            get { return Hpr400DataSentence.HprSyncMode; }
        }

        [Category("Operational"), DisplayName("Tp Type"), Description("Transponder type")]
        public string TpType
        {
            get { return Hpr400DataSentence.HprTpType; }
        }

        [Category("Operational"), DisplayName("Tp Operation Mode"), Description("Transponder operation mode")]
        public string TpOperationMode
        {
            get { return Hpr400DataSentence.HprTpOperationMode; }
        }

        [Category("Operational"), DisplayName("Td Beam Type"), Description("Transducer beam type")]
        public string TdBeamType
        {
            get { return Hpr400DataSentence.HprTdBeamType; }
        }

        [Category("Operational"), DisplayName("Td Type"), Description("Transducer type")]
        public string TdType
        {
            get { return Hpr400DataSentence.HprTdType; }
        }

        [Category("Operational"), DisplayName("Td Number"), Description("Transducer number")]
        public string TdNumber
        {
            get { return Hpr400DataSentence.HprTdNum; }
        }

        /// <summary>
        /// The Status category holds the reply status and diagnostics strings, again passed through
        /// exactly as the sentence stores them.
        /// </summary>
        [Category("Status"), DisplayName("Reply Status"), Description("Replay status")]
        public string ReplyStatus
        {
            get { return Hpr400DataSentence.ReplyStatus; }
        }

        [Category("Status"), DisplayName("Diagnostics"), Description("Diagnostics status")]
        public string Diagnostics
        {
            get { return Hpr400DataSentence.Diagnostics; }
        }

        /// <summary>
        /// Only an Hpr400DataSentence replaces the displayed sentence; any other type is ignored
        /// without error, so the view keeps showing the previous values. Nothing is cached, so the
        /// new values appear on the next property read.
        /// </summary>
        public override void Update(DataSentence dataSentence)
        {
            if (dataSentence is Hpr400DataSentence)
            {
                if (dataSentence is Hpr400DataSentence research)
                {
                    DataSentence = research;
                }
            }
        }

        private const string StatusDescription = "Status:\r\nA = Position OK\r\nV = Position not OK";
        private const string CoordinateSystemDescription = "Coordinate System:\r\nC = Cartesian\r\nP = Polar\r\nU = UTM coordinates\r\nR = Radians";
        private const string OrientationDescription = "\r\nH = Vessel head up\r\nN = North\r\nE = East";
        private const string AdditionInfoDescription = "N for none\r\nC = Compass\r\nI = Inclinometer\r\nD = Depth\r\nT = Time from transponder to transducer\r\nV = Velocity";
    }
}
