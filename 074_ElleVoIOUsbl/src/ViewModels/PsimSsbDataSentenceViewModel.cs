using System.ComponentModel;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.ViewModels
{
    /// <summary>
    ///     View model for USBL PSIMSSB sentence
    /// </summary>
    [DisplayName("PSIMSSB")]
    public abstract class PsimSsbDataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// Attribute arguments must be compile-time constants, so these description texts have to
        /// stay const. Each \r\n puts one code on its own line in the description text.
        /// </summary>
        private const string StatusDescription = "Status:\r\nA = Position OK\r\nV = Position not OK";
        private const string CoordinateSystemDescription = "Coordinate System:\r\nC = Cartesian\r\nP = Polar\r\nU = UTM coordinates\r\nR = Radians";
        private const string OrientationDescription = "\r\nH = Vessel head up\r\nN = North\r\nE = East";
        private const string AdditionInfoDescription = "N for none\r\nC = Compass\r\nI = Inclinometer\r\nD = Depth\r\nT = Time from transponder to transducer\r\nV = Velocity";

        /// <summary>
        ///     Initializes a new instance of the <see cref="PsimSsbDataSentenceViewModel" /> class
        /// </summary>
        /// <param name="psimSsbDataSentence"> The PSIMSSB message </param>
        public PsimSsbDataSentenceViewModel(PsimSsbDataSentence psimSsbDataSentence)
            : base(psimSsbDataSentence)
        {
        }

        /// <summary>
        ///     Gets the sentence label
        /// </summary>
        [Browsable(false)]
        public override string Name
        {
            // A fixed label; Browsable(false) keeps it out of the property grid.
            get { return "PSIMSSB"; }
        }

        /// <summary>
        /// There is no Update override in this class. Each getter casts again and assumes the held
        /// sentence is a PsimSsbDataSentence.
        /// </summary>
        private PsimSsbDataSentence PsimSsbDataSentence
        {
            get { return DataSentence as PsimSsbDataSentence; }
        }


        /// <summary>
        ///     Gets the NMEA time string
        /// </summary>
        [Category("Time")]
        [DisplayName("Timestamp")]
        public string TimeStamp
        {
            // The system clock time is converted to UTC; MessageTime below is formatted as carried
            // by the sentence.
            get { return PsimSsbDataSentence.ActualSystemTime.UtcFromSystem().ToTimeUserString(); }
        }

        /// <summary>
        ///     Gets the message time.
        /// </summary>
        [Category("Time")]
        [DisplayName("Message Time")]
        public string MessageTime
        {
            get { return PsimSsbDataSentence.MessageTime.ToTimeUserString(); }
        }

        /// <summary>
        ///     Gets the latency.
        /// </summary>
        [Category("Time")]
        [DisplayName("Latency")]
        public string Latency
        {
            // Latency uses the seconds age format, the same as the PSONUSBL view.
            get { return PsimSsbDataSentence.Latency.ToAgeSecondsString(); }
        }

        /// <summary>
        ///     Gets the transponder identifier
        /// </summary>
        [Category("Data")]
        [DisplayName("Tp Code")]
        [Description("Transponder code")]
        public string TpCode
        {
            get { return PsimSsbDataSentence.Id.ToString(); }
        }

        /// <summary>
        ///     Gets the status.
        /// </summary>
        [Category("Data")]
        [DisplayName("Status")]
        [Description(StatusDescription)]
        public string Status
        {
            get { return PsimSsbDataSentence.SsbStatus.ToString(); }
        }

        /// <summary>
        ///     Gets the error code.
        /// </summary>
        [Category("Data")]
        [DisplayName("Error Code")]
        [Description("Three character error code")]
        public string ErrorCode
        {
            // The description promises three characters, but this passes on whatever ToString
            // gives.
            get { return PsimSsbDataSentence.ErrorCode.ToString(); }
        }

        /// <summary>
        ///     Gets the coordinate system.
        /// </summary>
        [Category("Data")]
        [DisplayName("Coordinate System")]
        [Description(CoordinateSystemDescription)]
        public string CoordinateSystem
        {
            get { return PsimSsbDataSentence.UsblData.UsblCoordinateSystem.ToString(); }
        }

        /// <summary>
        ///     Gets the orientation.
        /// </summary>
        [Category("Data")]
        [DisplayName("Orientation")]
        [Description(OrientationDescription)]
        public string Orientation
        {
            // Spelt as on the UsblData member it reads.
            get { return PsimSsbDataSentence.UsblData.UsblbOrientation.ToString(); }
        }

        /// <summary>
        ///     Gets the sw filter.
        /// </summary>
        [Category("Data")]
        [DisplayName("SwFilter")]
        [Description("M means Measured, F Filtered, P Predicted")]
        public string SwFilter
        {
            get { return PsimSsbDataSentence.UsblData.UsblDataType.ToString(); }
        }

        /// <summary>
        ///     Gets the z.
        /// </summary>
        [Category("Data")]
        [DisplayName("Z")]
        [Description("Measured Z value")]
        public Length Z
        {
            // Z and ExpectedAccuracy return Length rather than a string, so they are not run
            // through ToDistanceString as in the PSONUSBL view.
            get { return PsimSsbDataSentence.UsblData.Z; }
        }

        /// <summary>
        ///     Gets the expected accuracy
        /// </summary>
        [Category("Data")]
        [DisplayName("Expected Accuracy")]
        [Description("The expected accuracy")]
        public Length ExpectedAccuracy
        {
            get { return PsimSsbDataSentence.UsblData.ExpectedAccuracy; }
        }

        /// <summary>
        ///     Gets the additional information.
        /// </summary>
        [Category("Additional Information")]
        [DisplayName("Type")]
        [Description(AdditionInfoDescription)]
        public string AdditionalInfo
        {
            get { return PsimSsbDataSentence.AdditionalInfo.ToString(); }
        }

        /// <summary>
        ///     Gets the first value if available
        /// </summary>
        [Category("Additional Information")]
        [DisplayName("First Value")]
        public string FirstAdditionalValue
        {
            // Read together with the Type field above, whose description lists the codes.
            get { return PsimSsbDataSentence.FirstAdditionalValue.ToString(); }
        }

        /// <summary>
        ///     Gets the second value if available
        /// </summary>
        [Category("Additional Information")]
        [DisplayName("Second Value")]
        public string SecondAdditionalValue
        {
            get { return PsimSsbDataSentence.SecondAdditionalValue.ToString(); }
        }
    }
}
