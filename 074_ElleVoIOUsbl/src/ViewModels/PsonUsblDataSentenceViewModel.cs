using System.ComponentModel;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.ViewModels
{
    /// <summary>
    ///     A class to handle PSONUSBL view models
    /// </summary>
    [DisplayName("PSONUSBL")]
    internal class PsonUsblDataSentenceViewModel : DataSentenceViewModel
    {
        /// <summary>
        /// This text is the same as in the PSIMSSB view model; keep both in step if the codes
        /// change.
        /// </summary>
        private const string StatusDescription = "Status:\r\nA = Position OK\r\nV = Position not OK";
        private const string CoordinateSystemDescription = "Coordinate System:\r\nC = Cartesian\r\nP = Polar\r\nU = UTM coordinates\r\nR = Radians";
        private const string OrientationDescription = "\r\nH = Vessel head up\r\nN = North\r\nE = East";
        private const string AdditionInfoDescription = "N for none\r\nC = Compass\r\nI = Inclinometer\r\nD = Depth\r\nT = Time from transponder to transducer\r\nV = Velocity";

        /// <summary>
        ///     Initializes a new instance of the <see cref="PsonUsblDataSentenceViewModel" /> class
        /// </summary>
        /// <param name="sentence">
        ///     The sentence read from the current input.
        /// </param>
        public PsonUsblDataSentenceViewModel(PsonUsblDataSentence sentence)
            : base(sentence)
        {
        }

        /// <summary>
        /// Cast again on each read. The getters assume the held sentence is a PsonUsblDataSentence
        /// and would throw NullReferenceException on any other type.
        /// </summary>
        private PsonUsblDataSentence PsonUsbl
        {
            get { return DataSentence as PsonUsblDataSentence; }
        }

        /// <summary>
        ///     Gets the sentence label.
        /// </summary>
        [Browsable(false)]
        public override string Name
        {
            get { return "PSONUSBL"; }
        }

        /// <summary>
        ///     Gets the message time.
        /// </summary>
        ///
        /// <value> The message time. </value>
        [Category("Time")]
        [DisplayName("Message Time")]
        public string MessageTime
        {
            // Formatted as carried by the sentence. The Timestamp below is converted from system
            // time to UTC first.
            get { return PsonUsbl.MessageTime.ToTimeUserString(); }
        }

        /// <summary>
        ///     Gets the UTC time.
        /// </summary>
        ///
        /// <value> The system time. </value>
        [Category("Time")]
        [DisplayName("Timestamp")]
        public string UtcTime
        {
            get { return PsonUsbl.ActualSystemTime.UtcFromSystem().ToTimeUserString(); }
        }

        /// <summary>
        ///     Gets the latency.
        /// </summary>
        [Category("Time")]
        [DisplayName("Latency")]
        public string Latency
        {
            get { return PsonUsbl.Latency.ToAgeSecondsString(); }
        }

        /// <summary>
        ///     Gets the coord sys.
        /// </summary>
        [Category("Data")]
        [DisplayName("Coordinate System")]
        [Description(CoordinateSystemDescription)]
        public string CoordinateSystem
        {
            get { return PsonUsbl.UsblData.UsblCoordinateSystem.ToString(); }
        }

        /// <summary>
        ///     Gets the orientation.
        /// </summary>
        [Category("Data")]
        [DisplayName("Orientation")]
        [Description(OrientationDescription)]
        public string Orientation
        {
            get { return PsonUsbl.UsblData.UsblbOrientation.ToString(); }
        }

        /// <summary>
        ///     Gets the id
        /// </summary>
        [Category("Data")]
        [DisplayName("Id")]
        public string Id
        {
            // Id is already a string and is returned as is, so a null Id stays null here instead
            // of throwing.
            get { return PsonUsbl.Id; }
        }

        /// <summary>
        ///     Gets the x.
        /// </summary>
        [Category("Data")]
        [DisplayName("X")]
        public string X
        {
            // All four distances (X, Y, Z and Range) go through ToDistanceString, so they share
            // one display format.
            get { return PsonUsbl.UsblData.X.ToDistanceString(); }
        }

        /// <summary>
        ///     Gets the y.
        /// </summary>
        [Category("Data")]
        [DisplayName("Y")]
        public string Y
        {
            get { return PsonUsbl.UsblData.Y.ToDistanceString(); }
        }

        /// <summary>
        ///     Gets the z.
        /// </summary>
        [Category("Data")]
        [DisplayName("Z")]
        public string Z
        {
            get { return PsonUsbl.UsblData.Z.ToDistanceString(); }
        }

        /// <summary>
        ///     Gets the range
        /// </summary>
        [Category("Data")]
        [DisplayName("Range")]
        public string Range
        {
            get { return PsonUsbl.UsblData.Range.ToDistanceString(); }
        }

        /// <summary>
        ///     Gets the bearing
        /// </summary>
        [Category("Data")]
        [DisplayName("Bearing")]
        public string Bearing
        {
            // Bearing is formatted without normalizing, unlike the vessel angles below.
            get { return PsonUsbl.UsblData.Bearing.ToDisplayAngleString(); }
        }

        /// <summary>
        ///     Gets the vessel heading
        /// </summary>
        [Category("Vessel Data")]
        [DisplayName("Vessel Heading")]
        public string VesselHeading
        {
            // Heading uses NormalizePositive while pitch and roll use Normalize; these are two
            // different calls, not one shared step.
            get { return PsonUsbl.UsblData.VesselHeading.NormalizePositive().ToDisplayAngleString(); }
        }

        /// <summary>
        ///     Gets the vessel pitch
        /// </summary>
        [Category("Vessel Data")]
        [DisplayName("Vessel Pitch")]
        public string VesselPitch
        {
            get { return PsonUsbl.UsblData.VesselPitch.Normalize().ToDisplayAngleString(); }
        }

        /// <summary>
        ///     Gets the vessel roll
        /// </summary>
        [Category("Vessel Data")]
        [DisplayName("Vessel Roll")]
        public string VesselRoll
        {
            get { return PsonUsbl.UsblData.VesselRoll.Normalize().ToDisplayAngleString(); }
        }

        /// <summary>
        ///     Gets the expected accuracy
        /// </summary>
        [Category("Data")]
        [DisplayName("Expected Accuracy")]
        public string ExpectedAccuracy
        {
            // Read from the sentence itself, not from UsblData as the PSIMSSB view does.
            get { return PsonUsbl.ExpectedAccuracy.ToDistanceString(); }
        }
    }
}
