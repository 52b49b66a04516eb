/*
 * Reads and writes the main mounting angles, the BIAS__ configuration, whose three angle fields
 * come in a different order depending on firmware version. The constructor decodes a split reply
 * into MountingAngles using the layout chosen by the FirmwareVersion passed in, and GetMessage
 * writes angles in the matching order. SetAsync sends new angles together with the query, expects
 * the reply to decode into this type and compares it angle by angle; GetAsync only queries. The
 * version given to GetMessage and the one used to decode the reply need to agree, or SetAsync
 * compares angles in swapped order.
 */
using Caliburn.Micro;
using System;
using System.Globalization;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;
using ElleVo.IO.IxBlueIns.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// Main Mounting Angle (BIAS).
    /// 
    /// Note: There are two versions of message BIAS__. The difference lies in the order 
    /// of subfields. Version of instrument can be checked with command VERSION.
    /// For up to and including Pack11p3627.12p4445/13p4039: roll,pitch,heading
    /// For Pack11p3627.12p4445/13p4039 and onwards: heading,roll,pitch
    /// </summary>
    /// <remarks> 
    /// 
    /// See INS Manual:  $PIXSE,CONFIG,BIAS__,&lt;Subfield1&gt;,&lt;Subfield2&gt;,&lt;Subfield3&gt; /p 5-26
    /// 
    /// Send Command and the confirmed receive response:
    /// $PIXSE,CONFIG,BIAS__,0.5,0.5,0.5 * CHK&lt;CR&gt;&lt;LF&gt;
    /// $PIXSE,PNIXY_0,BIAS__,OK * CHK&lt;CR&gt;&lt;LF&gt;.
    /// 
    /// See Nav View message plots for Pack 7 message proof
    /// 
    /// Note: There are two versions of message BIAS__. The difference lies in the order 
    /// of subfields. Version of instrument can be checked with command VERSION.
    /// For up to and including         Pack11p3627.12p4445/13p4039 : roll,pitch,heading
    /// For Pack11p3627.12p4445/13p4039 and onwards                 : heading,roll,pitch
    /// 
    /// </remarks>

    public class MainMountingAngleSentence : ConfigSentence, IEquatable<MainMountingAngleSentence>
    {
        public const string Header = "BIAS__";

        /// <summary>
        /// Pack10AndOlder layout: roll, pitch and heading at indices 3, 4 and 5 of the split array.
        /// </summary>
        public enum MessageFields
        {
            Header = 0,
            SubType, // = 1,
            ConfigType, // = 2,
            Roll, // = 3,
            Pitch, // = 4,
            Heading, // = 5,
            MaxLength, // = 6,
        }

        /// <summary>
        /// Pack11AndNewer layout: heading, roll and pitch at the same indices 3 to 5, so both
        /// layouts need six tokens.
        /// </summary>
        public enum MessageFieldsPack11
        {
            Header = 0,
            SubType, // = 1,
            ConfigType, // = 2,
            Heading, // = 3,
            Roll, // = 4,
            Pitch, // = 5,
            MaxLength, // = 6,
        }
        private FirmwareVersion firmwareVersion;

        public MainMountingAngleSentence(TimeSpan systemTime, string[] split, FirmwareVersion firmwareVersion)
                : base(systemTime) {
            this.firmwareVersion = firmwareVersion;
            MountingAngles = new Rotation3D(Angle.Invalid, Angle.Invalid, Angle.Invalid);
            double x = 0;
            // Both layouts share MaxLength 6, so one check covers them; fewer tokens throw
            // ArgumentOutOfRangeException before any parsing.
            if (split.Length < (int)MessageFields.MaxLength) {
                throw new ArgumentOutOfRangeException();
            }

            // The same tokens decode differently: ["$PIXSE","CONFIG","BIAS__","1.5","0.2","90"]
            // gives roll 1.5, pitch 0.2, heading 90 for Pack10AndOlder, but heading 1.5, roll 0.2,
            // pitch 90 for Pack11AndNewer. Values are parsed with the invariant culture, so a
            // decimal point is expected in every locale.
            switch (firmwareVersion)
            {
                case FirmwareVersion.Pack10AndOlder:
                    x = double.Parse(split[(int)MessageFields.Roll], CultureInfo.InvariantCulture);
                    MountingAngles.Roll = Angle.FromDegrees(x);
                    x = double.Parse(split[(int)MessageFields.Pitch], CultureInfo.InvariantCulture);
                    MountingAngles.Pitch = Angle.FromDegrees(x);
                    x = double.Parse(split[(int)MessageFields.Heading], CultureInfo.InvariantCulture);
                    MountingAngles.Heading = Angle.FromDegrees(x);
                    break;

                case FirmwareVersion.Pack11AndNewer:
                    x = double.Parse(split[(int)MessageFieldsPack11.Heading], CultureInfo.InvariantCulture);
                    MountingAngles.Heading = Angle.FromDegrees(x);
                    x = double.Parse(split[(int) MessageFieldsPack11.Roll], CultureInfo.InvariantCulture);
                    MountingAngles.Roll = Angle.FromDegrees(x);
                    x = double.Parse(split[(int) MessageFieldsPack11.Pitch], CultureInfo.InvariantCulture);
                    MountingAngles.Pitch = Angle.FromDegrees(x);
                    break;
                // Any other FirmwareVersion value is rejected rather than decoded with a guessed
                // order.
                default:
                    throw new ArgumentOutOfRangeException(nameof(firmwareVersion), firmwareVersion, null);
            }
            
        }

        public Rotation3D MountingAngles { get; set; }

        public static bool ThisIsMe(string header) {
            return (header.Equals(Header));
        }

        /// <summary>
        /// Build Query string.  The same query serves every firmware version.
        /// </summary>
        public static string QueryMessage() {

            // Same layout as ConfigSentence.QueryMessage(Header): two empty fields, the checksum
            // after '*', then CR LF.
            var sentence = $"$PIXSE,CONFIG,BIAS__,,*" ;
            sentence += NmeaSentence.GetChecksum(sentence) + "\r\n";
        
            return sentence;
        }

        /// <summary>
        /// Writes each angle in degrees with two decimals under the invariant culture, in the field
        /// order of the given firmware version; 0.5 is written as "0.50".
        /// </summary>
        public static string GetMessage(Rotation3D offset, FirmwareVersion firmwareVersion)
        {
            switch (firmwareVersion)
            {
                case FirmwareVersion.Pack10AndOlder:
                    var sPack10 = FormattableString.Invariant($"$PIXSE,CONFIG,BIAS__,{offset.Roll.DecimalDegrees:0.00},{ offset.Pitch.DecimalDegrees:0.00},{offset.Heading.DecimalDegrees:0.00}*");
                    sPack10 += NmeaSentence.GetChecksum(sPack10) + "\r\n";
                    return sPack10;
                case FirmwareVersion.Pack11AndNewer:
                    var sPack11 = FormattableString.Invariant($"$PIXSE,CONFIG,BIAS__,{offset.Heading.DecimalDegrees:0.00},{ offset.Roll.DecimalDegrees:0.00},{offset.Pitch.DecimalDegrees:0.00}*");
                    sPack11 += NmeaSentence.GetChecksum(sPack11) + "\r\n";
                    return sPack11;
                default:
                    throw new ArgumentOutOfRangeException(nameof(firmwareVersion), firmwareVersion, null);
            }

        }

        /// <summary>
        /// Sends the set message and the query, then casts the decoded reply; a reply of another
        /// type makes the cast throw InvalidCastException. Each angle must match within 0.01
        /// degrees, which allows for the two-decimal rounding in GetMessage: 10.004 is sent as
        /// "10.00" and still passes. A null reply or a larger gap throws InsCommandFailedException.
        /// </summary>
        public static async Task<MainMountingAngleSentence> SetAsync(IIxBlueRequester requester, Rotation3D offset,
                                                                    double timeout, FirmwareVersion firmwareVersion) {
            var obj = await requester.SendConfigMessageAndGetReplyAsync(GetMessage(offset, firmwareVersion), QueryMessage(), Header, timeout);
            var cs = (MainMountingAngleSentence)obj;
            if (cs == null || 
                Math.Abs(offset.Heading.DecimalDegrees - cs.MountingAngles.Heading.DecimalDegrees) > 0.01 || 
                Math.Abs(offset.Pitch.DecimalDegrees   - cs.MountingAngles.Pitch.DecimalDegrees)   > 0.01 ||
                Math.Abs(offset.Roll.DecimalDegrees    - cs.MountingAngles.Roll.DecimalDegrees)    > 0.01)
                throw new InsCommandFailedException("Failed to set main mounting angles");
            return cs;
        }

        /// <summary>
        /// Only queries; a null reply is returned as null without any check.
        /// </summary>
        public static async Task<MainMountingAngleSentence> GetAsync(IIxBlueRequester requester, double timeout) {
            var response = await requester.RequestStateAndGetReplyAsync(QueryMessage(), Header, timeout);
            return (MainMountingAngleSentence) response;
        }

        /// <summary>
        /// Null gives false; otherwise the result is whatever Rotation3D's == operator gives for
        /// the two angle sets.
        /// </summary>
        public bool Equals(MainMountingAngleSentence other) {
            if (other == null)
                return false;
            return other.MountingAngles == MountingAngles;
        }
    }
}
