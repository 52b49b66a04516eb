/*
 * Abstract base for displaying a PSIMLBP sentence: timing, transponder array and type, position
 * status, the USBL coordinate system and orientation, depth and error-ellipse figures. As in the
 * other sentence view models, Update accepts only a matching sentence, and the getters read
 * through a private cast of the base DataSentence. The status, coordinate-system and orientation
 * properties carry multi-line description constants that list the codes those values can show.
 * Depth, the ellipse axes, the axis direction and RMS are returned as Length and Angle values
 * rather than preformatted strings.
 */
using ElleVo.Common.Time;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.Common.Helpers;
using System.ComponentModel;
using ElleVo.Common.Units;
namespace ElleVo.IO.Usbl.ViewModels
{

    [DisplayName("PSIMLBP")]
    public abstract class PsimLbpDataSentenceViewModel : DataSentenceViewModel
    {
        #region string constants

        /// <summary>
        /// These are const because Description attributes need compile-time constants; the \r\n
        /// joins put one code per line in the shown description.
        /// </summary>
        private const string StatusDescription =
    "Status:\r\n" +
    "Ok = OK\r\n" +
    "RES = measuremnt residuals are too large \r\n" +
    "NVC = position calculation does not converge in the vertical\r\n" +
    "BaC = posiiton calculation converges badlt\r\n" +
    "NOC = position calculation does not converge in the horizontal\r\n" +
    "FER = too few replies to calculate a position\r\n" +
    "CER = computational error when calculating the position\r\n" +
    "NGI = no geographic position\r\n" +
    "Other = another undefined error"
            ;

        private const string CoordinateSystemDescription =
    "Coordinate System:\r\n" +
    "C = Cartesian\r\n" +
    "P = Polar\r\n" +
    "U = UTM coordinates\r\n" +
    "R = Radians"
            ;

        /// <summary>
        /// Starts with a bare line break instead of a heading line like the other two descriptions.
        /// </summary>
        private const string OrientationDescription =
    "\r\n" +
    "H = Vessel head up\r\n" +
    "N = North\r\n" +
    "E = East"
            ;

        #endregion

        #region construction

        /// <summary>
        /// Being abstract, the class can only be constructed through a derived class that calls
        /// this constructor.
        /// </summary>
        public PsimLbpDataSentenceViewModel(PsimLbpDataSentence psimLbpDataSentence)
            : base(psimLbpDataSentence, null)
        {
        }

        #endregion

        #region overrides

        public override void Update(NavViewCore.Observations.DataSentence dataSentence)
        {
            // A null result from the cast, whether from another sentence type or null input,
            // leaves the held sentence unchanged.
            var psimLbpDataSentence = dataSentence as PsimLbpDataSentence;
            if (psimLbpDataSentence != null)
            {
                DataSentence = psimLbpDataSentence;
            }
        }
    
        #endregion

        #region properties

        [Browsable(false)]
        public override string Name
        {
            get { return "PSIMLBP"; }
        }

        private PsimLbpDataSentence PsimLbpDataSentence
        {
            get { return DataSentence as PsimLbpDataSentence; }
        }

        [Category("PSIMLBP")]
        [DisplayName("Timestamp")]
        public string TimeStamp
        {
            // Converts the sentence's system time to UTC through TimeController before formatting
            // it.
            get { return TimeController.UtcFromSystem(PsimLbpDataSentence.ActualSystemTime).ToTimeUserString(); }
        }

        /// <summary>
        /// MessageTime and Latency have no Category attribute, so they are not grouped under
        /// PSIMLBP with the other properties.
        /// </summary>
        [DisplayName("Message Time")]
        public string MessageTime
        {
            get { return PsimLbpDataSentence.MessageTime.ToTimeUserString(); }
        }

        [DisplayName("Latency")]
        public string Latency
        {
            get { return PsimLbpDataSentence.Latency.ToAgeSecondsString(); }
        }

        [Category("PSIMLBP")]
        [DisplayName("Tp Array")]
        [Description("Transponder array")]
        public string TpArray
        {
            get { return PsimLbpDataSentence.TPArray.ToString(); }
        }

        [Category("PSIMLBP")]
        [DisplayName("Type")]
        [Description("Item type")]
        public string TpType
        {
            // The item type shown is the sentence's Id.
            get { return PsimLbpDataSentence.Id.ToString(); }
        }

        [Category("PSIMLBP")]
        [DisplayName("Status")]
        [Description(StatusDescription)]
        public string Status
        {
            // The codes this may show are the ones listed in StatusDescription.
            get { return PsimLbpDataSentence.LbpStatus.ToString(); }
        }

        [Category("PSIMLBP")]
        [DisplayName("Coordinate System")]
        [Description(CoordinateSystemDescription)]
        public string CoordinateSystem
        {
            // The coordinate system and orientation come from the nested UsblData, not from the
            // sentence itself.
            get { return PsimLbpDataSentence.UsblData.UsblCoordinateSystem.ToString(); }
        }

        [Category("PSIMLBP")]
        [DisplayName("Orientation")]
        [Description(OrientationDescription)]
        public string Orientation
        {
            get { return PsimLbpDataSentence.UsblData.UsblbOrientation.ToString(); }
        }

        [Category("PSIMLBP")]
        [DisplayName("Depth")]
        [Description("Measured Depth value")]
        public Length Depth
        {
            // Depth is the Z component of UsblData, returned as a Length.
            get { return PsimLbpDataSentence.UsblData.Z; }
        }

        [Category("PSIMLBP")]
        [DisplayName("Semi-Major")]
        [Description("Semi-major error ellipse axis")]
        public Length SemiMajor
        {
            get { return PsimLbpDataSentence.SemiMajorAxis; }
        }

        [Category("PSIMLBP")]
        [DisplayName("Semi-Minor")]
        [Description("Semi-minor error ellipse axis")]
        public Length SemiMinor
        {
            get { return PsimLbpDataSentence.SemiMinorAxis; }
        }

        [Category("PSIMLBP")]
        [DisplayName("Semi-Major Dir")]
        [Description("Semi-major error ellipse axis azimuth")]
        public Angle SemiMajorDir
        {
            // The ellipse direction is an Angle, while both axes are Length values.
            get { return PsimLbpDataSentence.SemiMajorDir; }
        }

        [Category("PSIMLBP")]
        [DisplayName("RMS")]
        [Description("RMS of normalized residuals")]
        public Length Rms
        {
            // RMS is returned as a Length, taken straight from the sentence.
            get { return PsimLbpDataSentence.Rms; }
        }
    
        #endregion
    }
}
