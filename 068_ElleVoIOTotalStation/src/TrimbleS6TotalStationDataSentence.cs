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
    /// Builds one Trimble S6 measurement from a group of messages: a single-field status message,
    /// followed by two-field "code,value" messages.
    /// </summary>
    public class TrimbleS6TotalStationDataSentence : DataSentence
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
        public TrimbleS6TotalStationDataSentence(TimeSpan systemTime) : base (systemTime)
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
            get => new ViewModels.TrimbleS6DataSentenceViewModel(this);
        }

        #endregion

        #region Decoding & Encoding

        // - - - - - - - - - - - - - - - - - - - - - - - - - - 

        /// <summary>
        /// Test for the start of a group of messages
        /// </summary>
        /// <returns>True => the start of a group of messages, false => no</returns>
        public static bool IsInitialMessage(string[] split)
        {
            // Any message with exactly one field starts a group, whatever that field holds.
            return (split.Length == 1);
        }

        /// <summary>
        /// Decodes Trimble S6 data sentence fields
        /// </summary>
        /// <param name="split">The data sentence</param>
        public bool Decode(string[] split, byte[] data, Common.Units.AngleUoMCode angleUoMCode, Common.Units.LengthUnit distanceUnit)
        {
            var rtn = false;

            try
            {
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
                System.Diagnostics.Trace.WriteLine($"Trimble S6 raw data copy failed: {ex.Message}");
            }

            try
            {
                // Check for a valid initial message
                if (split.Length == 1)
                {
                    // Clear any previous data
                    this.SlopeDistance = Common.Units.Length.Invalid;
                    this.VerticalAngle = Common.Units.Angle.Invalid;
                    this.HorizontalAngle = Common.Units.Angle.Invalid;

                    // Update the parameters
                    this.Code = "NA";

                    this.messageDecodeState = MessageDecodeState.MessageGroupStarted;

                    // Only a status of "0" or ">0" marks the group valid; any other status still
                    // starts the group and returns true.
                    var status = split[0];

                    switch (status)
                    {
                        case "0":
                        case ">0":
                            this.messageDecodeState |= MessageDecodeState.MessageGroupIsValid;
                            break;
                        default:
                            break;
                    }

                    rtn = true;
                }
                // Check for a valid data message
                else if (split.Length == 2)
                {
                    double result;

                    var fld = split[0];

                    switch (fld)
                    {
                        // These message types are accepted but return false, because only angle
                        // and distance messages set rtn.
                        case "0": // Current message is 'status code', ignored
                            break;
                        case "1": // Current message is 'warning code', ignored
                            break;
                        case "2": // Current message is 'current face', ignored
                            break;
                        case "3": // Current message is 'response code', ignored
                            break;
                        // The prism code is stored but returns false, so the caller does not count
                        // it as a decoded value.
                        case "4": // Current message is 'prism code', treated as measurement point code 
                            this.Code = split[1];
                            break;
                        case "7": // Current message is 'horizontal angle'
                            // An unparsable value leaves the flag unset, so the group can never
                            // become complete from that message.
                            if (double.TryParse(split[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                            {
                                this.HorizontalAngle = Common.Units.Angle.FromEpsgUom(result, angleUoMCode);

                                this.messageDecodeState |= MessageDecodeState.HorizontalAngleDecoded;
                                rtn = true;
                            }
                            break;
                        case "8": // Current message is 'vertical angle'
                            if (double.TryParse(split[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                            {
                                this.VerticalAngle = Common.Units.Angle.FromEpsgUom(result, angleUoMCode);

                                this.messageDecodeState |= MessageDecodeState.VerticalAngleDecoded;
                                rtn = true;
                            }
                            break;
                        case "9": // Current message is slope distance
                            if (double.TryParse(split[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                            {
                                this.SlopeDistance = new Common.Units.Length(result, distanceUnit);

                                this.messageDecodeState |= MessageDecodeState.SlopeDistanceDecoded;
                                rtn = true;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine($"Trimble S6 data decode failed: {ex.Message}");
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
            // Same zenith-angle convention as the GT505: z is the up component and d the
            // horizontal distance.
            var z = this.SlopeDistance.Metres * Math.Cos(this.VerticalAngle.Radians);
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
