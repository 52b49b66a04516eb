using ElleVo.IO.TotalStation;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ElleVo.IO.TotalStation
{
    /// <summary>
    /// Builds one Topcon GT505 measurement from a group made of an "SS" start message and an "SD"
    /// data message; the decode flags track which values have arrived.
    /// </summary>
    public class TopconGt505TotalStationDataSentence : DataSentence
    {
        #region Private fields

        // - - - - - - - - - - - - - - - - - - - - - - - - - - 

        /// <summary>
        /// The message decoding state
        /// </summary>
        private MessageDecodeState messageDecodeState;

        #endregion

        #region Message decode enumeration

        // - - - - - - - - - - - - - - - - - - - - - - - - - - 

        /// <summary>
        /// Message decoding flags
        /// </summary>
        [Flags]
        public enum MessageDecodeState
        {
            /// <summary>
            /// No decode state is specified.
            /// </summary>
            None = 0x00,
            /// <summary>
            /// The message group has been started.
            /// </summary>
            MessageGroupStarted = 0x01,
            /// <summary>
            /// The group status is OK
            /// </summary>
            MessageGroupIsValid = 0x02,
            /// <summary>
            /// The horizontal angle has been decoded.
            /// </summary>
            HorizontalAngleDecoded = 0x04,
            /// <summary>
            /// The vertical angle has been decoded.
            /// </summary>
            VerticalAngleDecoded = 0x08,
            /// <summary>
            /// The slope distance has been decoded.
            /// </summary>
            SlopeDistanceDecoded = 0x10
        }

        #endregion

        #region Construction

        // - - - - - - - - - - - - - - - - - - - - - - - - - - 

        /// <summary>
        /// Specific class constructor
        /// </summary>
        public TopconGt505TotalStationDataSentence(TimeSpan systemTime) : base (systemTime)
        {
            // Initialize observed values
            this.Code = string.Empty;
            this.SlopeDistance = Common.Units.Length.Invalid;
            this.VerticalAngle = Common.Units.Angle.Invalid;
            this.HorizontalAngle = Common.Units.Angle.Invalid;

            this.messageDecodeState = MessageDecodeState.None;
        }

        #endregion

        #region Public properties

        // - - - - - - - - - - - - - - - - - - - - - - - - - - 

        /// <summary>
        /// Gets the flag indicating that the decoded message status was ok
        /// </summary>
        public bool MessageStatusIsOk => (this.messageDecodeState & MessageDecodeState.MessageGroupIsValid) == MessageDecodeState.MessageGroupIsValid;

        /// <summary>
        /// Gets the flag indicating that the decoded message group is complete
        /// </summary>
        public bool MessageGroupDecodeIsComplete =>
            ((this.messageDecodeState & MessageDecodeState.HorizontalAngleDecoded) == MessageDecodeState.HorizontalAngleDecoded) && 
            ((this.messageDecodeState & MessageDecodeState.VerticalAngleDecoded) == MessageDecodeState.VerticalAngleDecoded) &&
            ((this.messageDecodeState & MessageDecodeState.SlopeDistanceDecoded) == MessageDecodeState.SlopeDistanceDecoded);

        /// <summary>
        /// Gets the measurement point code
        /// </summary>
        public string Code { get; private set; }

        /// <summary>
        /// Gets the slope distance
        /// </summary>
        public Common.Units.Length SlopeDistance { get; private set; }

        /// <summary>
        /// Gets the vertical angle
        /// </summary>
        public Common.Units.Angle VerticalAngle { get; private set; }

        /// <summary>
        /// Gets the horizontal angle
        /// </summary>
        public Common.Units.Angle HorizontalAngle { get; private set; }

        public override DataSentenceViewModel ViewModel
        {
            get => new ViewModels.TopconGt505DataSentenceViewModel(this);
        }

        #endregion

        #region Decoding & Encoding

        // - - - - - - - - - - - - - - - - - - - - - - - - - - 

        public static bool IsInitialMessage(string[] split)
        {
            // The decode strategy calls this to decide when a new sentence must be started, so it
            // has to match the start test inside Decode.
            return (split.Length > 2 && split[0].Contains("SS"));
        }

        /// <summary>
        /// Decodes Topcon GT505 data sentence fields
        /// </summary>
        /// <param name="split">The data sentence</param>
        public bool Decode(string[] split, byte[] data, Common.Units.AngleUoMCode angleUoMCode, Common.Units.LengthUnit distanceUnit)
        {
            var rtn = false;

            try
            {
                // Raw bytes are kept for every message of the group, whether or not it decodes.
                if (base.Data == null)
                {
                    base.Data = data;
                }
                else
                {
                    // Append the new data to the existing data
                    base.Data = base.Data.Concat(data).ToArray();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Topcon GT505 raw data copy failed: {ex.Message}");
            }

            try
            {
                // Check for a valid start message
                if (split.Length > 2 && split[0].Contains("SS"))
                {
                    // Clear any previous data
                    this.SlopeDistance = Common.Units.Length.Invalid;
                    this.VerticalAngle = Common.Units.Angle.Invalid;
                    this.HorizontalAngle = Common.Units.Angle.Invalid;

                    // Update the parameters
                    this.Code = split[2];

                    // Assigning rather than OR-ing clears every flag left by an earlier group.
                    this.messageDecodeState = MessageDecodeState.MessageGroupStarted;

                    rtn = true;
                }
                // Check for a valid data message
                else if (split.Length > 2 && split[0].Contains("SD"))
                {
                    double result;

                    // The horizontal angle is glued to the "SD" tag in field 0, so the tag's two
                    // characters are skipped before parsing.
                    if (double.TryParse(split[0].Substring(2), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                    {
                        this.HorizontalAngle = Common.Units.Angle.FromEpsgUom(result, angleUoMCode);

                        this.messageDecodeState |= MessageDecodeState.HorizontalAngleDecoded;
                    }

                    if (double.TryParse(split[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                    {
                        this.VerticalAngle = Common.Units.Angle.FromEpsgUom(result, angleUoMCode);

                        this.messageDecodeState |= MessageDecodeState.VerticalAngleDecoded;
                    }

                    if (double.TryParse(split[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                    {
                        this.SlopeDistance = new Common.Units.Length(result, distanceUnit);

                        this.messageDecodeState |= MessageDecodeState.SlopeDistanceDecoded;
                    }

                    // The group is valid only when all three values parsed; partial data returns
                    // false and leaves the earlier values in place.
                    if (this.MessageGroupDecodeIsComplete)
                    {
                        rtn = true;

                        this.messageDecodeState |= MessageDecodeState.MessageGroupIsValid;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Topcon GT505 data decode failed: {ex.Message}");
            }

            return rtn;
        }

        /// <summary>
        /// Gets the total station observation for the current data sentence
        /// </summary>
        /// <returns>The total station observation</returns>
        public NavViewCore.Observations.TotalStationObservation GetTotalStationObservation()
        {
            // Create the total station observation
            var obs = new NavViewCore.Observations.TotalStationObservation(this.ActualSystemTime, this.Code, this.SlopeDistance,
                Common.Units.Length.Empty, this.VerticalAngle, Common.Units.Angle.Empty, this.HorizontalAngle, Common.Units.Angle.Empty);

            return obs;
        }

        /// <summary>
        /// Gets the lever arm observation for the current data sentence
        /// </summary>
        /// <returns>The lever arm observation</returns>
        public NavViewCore.Observations.LeverArmObservation GetLeverArmObservation()
        {
            // Compute the north, east and up components
            var d = this.SlopeDistance.Metres * Math.Sin(this.VerticalAngle.Radians);
            // The vertical angle is taken as a zenith angle: 10 m at 90 degrees gives z = 0 and a
            // horizontal distance d of 10 m.
            var z = this.SlopeDistance.Metres * Math.Cos(this.VerticalAngle.Radians);
            // x is the east component and y the north component, with the horizontal angle
            // measured clockwise from north: d 10 at 90 degrees gives x 10 and y 0.
            var x = d * Math.Sin(this.HorizontalAngle.Radians);
            var y = d * Math.Cos(this.HorizontalAngle.Radians);

            // Create the lever arm observation
            var obs = new NavViewCore.Observations.LeverArmObservation(this.ActualSystemTime, 
                Common.Units.Length.FromMetres(x), 
                Common.Units.Length.FromMetres(y),
                Common.Units.Length.FromMetres(z), default, default, default);

            return obs;
        }

        /// <summary>
        /// Observations are published by the decode strategy, so this list stays empty.
        /// </summary>
        public override List<NavViewCore.Observations.Observation> ToObservations()
        {
            return new List<NavViewCore.Observations.Observation>();
        }

        #endregion
    }
}
