namespace ElleVo.IO.IxBlueIns.DataSentences
{
    using System;
    using System.Globalization;
    using System.Threading.Tasks;
    using ElleVo.Common.Rotations;
    using ElleVo.Common.Units;
    using ElleVo.NavViewCore.Observations;
    using ElleVo.IO.IxBlueIns.Models;

    /// <summary>
    /// Mounting angles and scale factor for the Dvl2.
    /// </summary>
    /// <remarks>
    /// Message: 
    ///     $PIXSE,CONFIG,LG2CAL,0.12,0.5,-0.32,1.000000 
    ///
    /// LG2CAL: type of the configuration message. 
    ///         Fields: 0.12, 0.5, -0.32: DVL mounting angles (in degrees): roll, pitch, heading 
    ///         Field 1.000000: DVL scaling factor.
    /// </remarks>
    public class Dvl2MountingAngleSentence : ConfigSentence, IEquatable<Dvl2MountingAngleSentence>
    {
        #region Constants

        /// <summary>
        /// Identifies the header that corresponds to this sentence class
        /// </summary>
        public static string Header = "LG2CAL";

        /// <summary>
        /// Fields 3 to 6 carry roll, pitch and heading in degrees, then the scale factor.
        /// </summary>
        public enum MessageFields
        {
            /// <summary>
            /// Index of the unique identifier for the sentence
            /// </summary>
            Header = 0,


            /// <summary>
            /// Index of the config sentences subcategory
            /// </summary>
            SubType = 1,


            /// <summary>
            /// Index of the config sentences type identifier
            /// </summary>
            ConfigType = 2,


            /// <summary>
            /// Index of the roll
            /// </summary>
            Roll = 3,


            /// <summary>
            /// Index of the pitch
            /// </summary>
            Pitch = 4,


            /// <summary>
            /// Index of the heading
            /// </summary>
            Heading = 5,


            /// <summary>
            /// Index of the DVL scale factor.
            /// </summary>
            ScaleFactor = 6,


            /// <summary>
            /// The maximum field index
            /// </summary>
            MaxLength = 7
        }

        #endregion Constants

        /// <summary>
        /// Initializes a new instance of the <see cref="Dvl2MountingAngleSentence" /> class.
        /// </summary>
        /// <param name="systemTime">The System Time.</param>
        /// <param name="split">The split sentence.</param>
        public Dvl2MountingAngleSentence(TimeSpan systemTime, string[ ] split)
            : base(systemTime)
        {            
            // The angles start out invalid, so if parsing stops partway any angle not yet read
            // stays invalid.
            this.MountingAngles = new Rotation3D(Angle.Invalid, Angle.Invalid, Angle.Invalid);
            double value = 0;

            // Split is not null-checked here, so a null array throws NullReferenceException at
            // this point. Seven fields are needed so that index 6 exists.
            if (split.Length < (int)MessageFields.MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            // double.Parse uses the invariant culture, so "0.12" is read the same on any system.
            value = double.Parse(split[(int)MessageFields.Roll], CultureInfo.InvariantCulture);
            this.MountingAngles.Roll = Angle.FromDegrees(value);

            value = double.Parse(split[(int)MessageFields.Pitch], CultureInfo.InvariantCulture);
            this.MountingAngles.Pitch = Angle.FromDegrees(value);

            value = double.Parse(split[(int)MessageFields.Heading], CultureInfo.InvariantCulture);
            this.MountingAngles.Heading = Angle.FromDegrees(value);

            // The scale factor is kept as a raw double with no unit conversion.
            this.ScaleFactor = double.Parse(split[(int)MessageFields.ScaleFactor], CultureInfo.InvariantCulture);
        }


        #region Public Methods and Properties


        /// <summary>
        /// Gets or sets the mounting angles.
        /// </summary>
        /// <value>
        /// The mounting angles.
        /// </value>
        public Rotation3D MountingAngles { get; set; }


        /// <summary>
        /// Gets or sets the scale factor.
        /// </summary>
        /// <value>
        /// The scale factor.
        /// </value>
        public double ScaleFactor { get; set; }


        /// <summary>
        /// Determines whether [is this me] [the specified header].
        /// </summary>
        /// <param name="header">The header.</param>
        /// <returns>
        ///   <c>true</c> if [is this me] [the specified header]; otherwise, <c>false</c>.
        /// </returns>
        public static new bool ThisIsMe(string header)
        {
            // This compares case-sensitively with Equals and throws if header is null.
            return header.Equals(Header);
        }


        /// <summary>
        /// Gets the query message.
        /// </summary>
        /// <returns>The query message</returns>
        public static new string QueryMessage()
        {
            // The query is written out by hand with a fixed checksum tied to LG2CAL. If Header
            // changes, this checksum must change with it.
            return $"$PIXSE,CONFIG,{Header},,*2A\r\n";
        }


        /// <summary>
        /// Gets the set message.
        /// </summary>
        /// <param name="offset">The mounting angles for the DVL relative to the primary IMU.</param>
        /// <param name="scaleFactor">The Scale factor</param>
        /// <returns>
        /// The set message
        /// </returns>
        public static string GetMessage(Rotation3D offset, double scaleFactor)
        {
            // Each angle is rounded to two decimals, so 0.125 is sent as "0.13", and the scale
            // factor to six. The format ends with "*" before the checksum is appended.
            string message = string.Format(CultureInfo.InvariantCulture, "$PIXSE,CONFIG,{0},{1:0.00},{2:0.00},{3:0.00},{4:0.000000}*",
                Header, offset.Roll.DecimalDegrees, offset.Pitch.DecimalDegrees, offset.Heading.DecimalDegrees,
                scaleFactor);

            // The checksum is computed over text that already ends in "*".
            return message + NmeaSentence.GetChecksum(message) + "\r\n";
        }


        /// <summary>
        /// Initiates a mounting angle configuration request
        /// </summary>
        /// <param name="requester">The requester.</param>
        /// <param name="offset">The mounting angles for the DVL relative to the primary IMU.</param>
        /// <param name="scaleFactor">The Scale factor</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>DVL Mounting Angle Sentence</returns>
        public static async Task<Dvl2MountingAngleSentence> SetAsync(IIxBlueRequester requester, Rotation3D offset, double scaleFactor, double timeout)
        {
            // The reply is cast to this type; a reply of another type becomes null.
            Dvl2MountingAngleSentence sentence = await requester.SendConfigMessageAndGetReplyAsync(
                GetMessage(offset, scaleFactor),
                QueryMessage(),
                Header,
                timeout) as Dvl2MountingAngleSentence;

            // Angles are rounded to two decimals and the scale factor to six on the way out, so
            // the echoed reply is compared within 0.01 degree per angle and 1e-6 on the scale
            // factor; e.g. a scale factor of 1.0012345 sent as "1.001235" still matches.
            if (sentence == null ||
                Math.Abs(offset.Heading.DecimalDegrees - sentence.MountingAngles.Heading.DecimalDegrees) > 0.01 ||
                Math.Abs(offset.Pitch.DecimalDegrees - sentence.MountingAngles.Pitch.DecimalDegrees) > 0.01 ||
                Math.Abs(offset.Roll.DecimalDegrees - sentence.MountingAngles.Roll.DecimalDegrees) > 0.01 ||
                Math.Abs(scaleFactor - sentence.ScaleFactor) > 1e-6)
            {
                throw new InsCommandFailedException("Failed to set DVL Mounting Angles");
            }

            return sentence;
        }


        /// <summary>
        /// Initiates a mounting angle configuration query
        /// </summary>        
        /// <param name="requester">The requester.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>DVL Mounting Angle Sentence</returns>
        public static async Task<Dvl2MountingAngleSentence> GetAsync(IIxBlueRequester requester, double timeout)
        {
            // Returns null rather than throwing when the reply is not a Dvl2MountingAngleSentence.
            return await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout) as Dvl2MountingAngleSentence;
        }


        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other">other</paramref> parameter; otherwise, false.
        /// </returns>
        /// <remarks>Used in testing</remarks>
        public bool Equals(Dvl2MountingAngleSentence other)
        {
            if (other == null)
            {
                return false;
            }

            // The scale factor is compared within 1e-9, while the angles rely on the equality
            // defined by Rotation3D.
            return (other.MountingAngles == this.MountingAngles &&
                Math.Abs(other.ScaleFactor - this.ScaleFactor) < 1e-9);
        }
        #endregion Public Methods and Properties
    }
}
