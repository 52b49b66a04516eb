/*
 * Decodes one binary position record for an acoustic transponder into a UsblData sample plus a set
 * of display strings. The data constructor reads fixed byte offsets from the buffer and keeps the
 * raw codes in private fields. It copies either the raw or the filtered position into UsblData,
 * depending on the data type passed in. The string properties turn the stored codes into text only
 * when they are read, so they reflect the values captured at construction. ViewModel wraps the
 * sentence in a view model for display.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.Models;
using ElleVo.IO.Usbl.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.DataSentences
{
    public class Hpr400DataSentence : UsblDataSentence
    {
        /// <summary>
        /// Builds a sentence with only the data type set. Every parsed field stays at its default,
        /// so the text properties report code zero: Standard, Transponder, Wide, the first
        /// transducer type and a position of 0.000.
        /// </summary>
        public Hpr400DataSentence(UsblData.UsblDataTypes usblDataType, TimeSpan systemTime) : base(systemTime)
        {
            UsblData = new UsblData
            {
                UsblDataType = usblDataType
            };
        }

        /// <summary>
        /// Parses a record laid out at fixed byte offsets, the last read starting at offset 59.
        /// Direct indexing of data throws IndexOutOfRangeException for a buffer too short, and
        /// nothing here catches it. The length unit is set to metres because every position, range
        /// and deviation below is taken as metres.
        /// </summary>
        public Hpr400DataSentence(UsblData.UsblDataTypes usblDataType, TimeSpan systemTime, byte[] data)
            : base(systemTime)
        {
            UsblData = new UsblData
            {
                UsblDataType = usblDataType,
                LengthUnit = LengthUnit.Metres
            };
            // Parse the data

            // TP index
            tpIndex = BinaryConverters.ByteToUInt16(data, 5);
            // The index picks a letter band of one hundred each: 7 gives A07, 142 gives B42 and
            // 250 gives C50. Anything at or above 200 falls into C, so 312 gives C112, because the
            // 00 format pads to at least two digits but does not cut longer numbers.
            if (tpIndex < 100)
            {
                Id = $"A{TpIndex:00}";
            }
            else if (tpIndex < 200)
            {
                Id = $"B{TpIndex - 100:00}";
            }
            else
            {
                Id = $"C{TpIndex - 200:00}";
            }

            // Operation mode
            hprOperationMode = data[7];

            // Sync mode
            hprSyncMode = data[8];

            // TP type
            hprTpType = data[9];

            // TP operation mode
            hprTpOperationMode = data[10];

            // TP info
            var tpInfo = data[11];
            // Only bit 0 of the info byte is used: set means Starboard, clear means Port, and the
            // other bits are ignored.
            UsblData.UsblbOrientation = (tpInfo & 0x01) == 0x01 ? UsblData.UsblbOrientations.Starboard : UsblData.UsblbOrientations.Port;

            // HPR reply status
            hprReplyStatus = data[12];

            // HPR filtered position
            xFiltered = BinaryConverters.ByteToSingle(data, 13);
            // Components sit four bytes apart, one single each, filtered X, Y, Z from 13 and the
            // raw triple from 25 in the same pattern.
            yFiltered = BinaryConverters.ByteToSingle(data, 17);
            zFiltered = BinaryConverters.ByteToSingle(data, 21);

            // HPR raw position
            xRaw = BinaryConverters.ByteToSingle(data, 25);
            yRaw = BinaryConverters.ByteToSingle(data, 29);
            zRaw = BinaryConverters.ByteToSingle(data, 33);

            // Transponder offset
            if (UsblData.UsblDataType == UsblData.UsblDataTypes.Raw)
            {
                // The caller's data type decides which triple feeds UsblData. The other triple is
                // kept only for display, and the X/Y/Z text properties mark the triple in use with
                // an asterisk.
                UsblData.UsblDataX = xRaw;
                UsblData.UsblDataY = yRaw;
                UsblData.UsblDataZ = zRaw;
            }
            else
            {
                UsblData.UsblDataX = xFiltered;
                UsblData.UsblDataY = yFiltered;
                UsblData.UsblDataZ = zFiltered;
            }

            // Slant range - Accepted for the selected td
            slantRange = BinaryConverters.ByteToSingle(data, 37);

            // Vessel motion
            vesselCourse = BinaryConverters.ByteToSingle(data, 41);
            // Heading is marked invalid. The value at offset 41 is stored as course and exposed
            // only as text, while roll and pitch are read as degrees into UsblData.
            UsblData.VesselHeading = Angle.Invalid;
            UsblData.VesselRoll = Angle.FromDegrees(BinaryConverters.ByteToSingle(data, 45));
            UsblData.VesselPitch = Angle.FromDegrees(BinaryConverters.ByteToSingle(data, 49));

            // Transducer
            hprTdBeamType = data[53];
            hprTdType = data[54];
            // Transducer number and diagnostics are 16-bit reads at offsets 55 and 57. Diagnostics
            // stays a packed word until the Diagnostics property splits it.
            hprTdNum = BinaryConverters.ByteToUInt16(data, 55);

            diagnostics = BinaryConverters.ByteToUInt16(data, 57);

            // Position Standard Deviation
            UsblData.UsblDataAccuracy = BinaryConverters.ByteToSingle(data, 59);
        }

        #region "Fields"

        /// <summary>
        /// Raw codes and values taken from the buffer at construction; the text properties below
        /// interpret them each time they are read.
        /// </summary>
        private int tpIndex;
        private int hprOperationMode;
        private int hprSyncMode;
        private int hprTpType;
        private int hprTpOperationMode;
        private int hprReplyStatus;
        private double xRaw;
        private double yRaw;
        private double zRaw;
        private double xFiltered;
        private double yFiltered;
        private double zFiltered;
        private double slantRange;
        private double vesselCourse;
        private int hprTdBeamType;
        private int hprTdType;
        private int hprTdNum;
        private int diagnostics;

        #endregion "Fields"

        #region "Properties"

        public int TpIndex => tpIndex;

        /// <summary>
        /// Each lookup getter below maps its raw code to fixed text and falls back to Unknown for
        /// any code it does not list, so an unlisted code shows as Unknown rather than failing.
        /// </summary>
        public string HprOperationMode
        {
            get
            {
                if (hprOperationMode == 0)
                {
                    return "Standard";
                }
                if (hprOperationMode == 1)
                {
                    return "Simulated";
                }
                return "Unknown";
            }
        }

        public string HprSyncMode
        {
            get
            {
                if (hprSyncMode == 0)
                {
                    return "No synchronization";
                }
                if (hprSyncMode == 1)
                {
                    return "Sequence synchronizatio";
                }
                if (hprSyncMode == 2)
                {
                    return "Interrogation synchronization";
                }
                return "Unknown";
            }
        }

        /// <summary>
        /// Codes 8 and 9 are not listed and so read as Unknown, as do all codes above 13.
        /// </summary>
        public string HprTpType
        {
            get
            {
                if (hprTpType == 0)
                {
                    return "Transponder";
                }
                if (hprTpType == 1)
                {
                    return "Depth Transponder";
                }
                if (hprTpType == 2)
                {
                    return "Inclinometer Transponder";
                }
                if (hprTpType == 3)
                {
                    return "Diff. Incl. Transponder";
                }
                if (hprTpType == 4)
                {
                    return "Compass Transponder";
                }
                if (hprTpType == 5)
                {
                    return "Acoustic Control Transponder";
                }
                if (hprTpType == 6)
                {
                    return "Beacon";
                }
                if (hprTpType == 7)
                {
                    return "Depth Beacon";
                }
                if (hprTpType == 10)
                {
                    return "Responder Drive 1";
                }
                if (hprTpType == 11)
                {
                    return "Responder Drive 2";
                }
                if (hprTpType == 12)
                {
                    return "Responder Drive 3";
                }
                if (hprTpType == 13)
                {
                    return "Responder Drive 4";
                }
                return "Unknown";
            }
        }

        public string HprTpOperationMode
        {
            get
            {
                if (hprTpOperationMode == 0)
                {
                    return "Fixed Standard Transponder";
                }

                if (hprTpOperationMode == 1)
                {
                    return "Mobile Standard Transponder";
                }

                return "Unknown";
            }

        }

        /// <summary>
        /// Builds a newline-separated list of messages from the status byte. Bits 0-1 form a
        /// two-bit pulse value where 0 means no timeout, bits 2 to 5 are independent flags, and
        /// higher bits are ignored. For example, 0x06 gives the 2nd-pulse timeout line followed by
        /// the X-angle ambiguity line, and 0x00 gives No issues reported.
        /// </summary>
        public string ReplyStatus
        {
            get
            {
                var replyStatus = string.Empty;

                // Bits 0-1: Pulse ID
                if ((hprReplyStatus & 0x3) == 0x1)
                {
                    // A newline goes in only when text is already present, so messages are joined
                    // without a leading separator.
                    if (!string.IsNullOrWhiteSpace(replyStatus))
                    {
                        replyStatus += "\n";
                    }
                    replyStatus += "Timeout on 1st pulse";
                }
                else if ((hprReplyStatus & 0x3) == 0x2)
                {
                    if (!string.IsNullOrWhiteSpace(replyStatus))
                    {
                        replyStatus += "\n";
                    }
                    replyStatus += "Timeout on 2nd pulse";
                }
                else if ((hprReplyStatus & 0x3) == 0x3)
                {
                    if (!string.IsNullOrWhiteSpace(replyStatus))
                    {
                        replyStatus += "\n";
                    }
                    replyStatus += "Timeout on 3rd pulse";
                }

                // Bit 2: Ambiguity error X angle
                if ((hprReplyStatus & 0x4) == 0x4)
                {
                    if (!string.IsNullOrWhiteSpace(replyStatus))
                    {
                        replyStatus += "\n";
                    }
                    replyStatus += "Ambiguity error X angle";
                }

                // Bit 3: Ambiguity error Y angle
                if ((hprReplyStatus & 0x8) == 0x8)
                {
                    if (!string.IsNullOrWhiteSpace(replyStatus))
                    {
                        replyStatus += "\n";
                    }
                    replyStatus += "Ambiguity error Y angle";
                }

                // Bit 4: Reply rejected by software filter
                if ((hprReplyStatus & 0x10) == 0x10)
                {
                    if (!string.IsNullOrWhiteSpace(replyStatus))
                    {
                        replyStatus += "\n";
                    }
                    replyStatus += "Reply rejected by software filter";
                }

                // Bit 5: VRU error, COG used
                if ((hprReplyStatus & 0x20) == 0x20)
                {
                    if (!string.IsNullOrWhiteSpace(replyStatus))
                    {
                        replyStatus += "\n";
                    }
                    replyStatus += "VRU or gyro error, COG used";
                }

                // Empty here means no pulse timeout and no flag set, so the all-clear text is
                // returned.
                if (string.IsNullOrWhiteSpace(replyStatus))
                {
                    replyStatus = "No issues reported";
                }
                return replyStatus;
            }
        }

        /// <summary>
        /// The asterisk marks the triple copied into UsblData. With data type Raw, an X of 1.2
        /// reads 1.200m* here, and the filtered X has no asterisk.
        /// </summary>
        public string XRaw => $"{xRaw:F3}" + (UsblData.UsblDataType == UsblData.UsblDataTypes.Raw ? "m*" : "m");

        public string YRaw => $"{yRaw:F3}" + (UsblData.UsblDataType == UsblData.UsblDataTypes.Raw ? "m*" : "m");

        public string ZRaw => $"{zRaw:F3}" + (UsblData.UsblDataType == UsblData.UsblDataTypes.Raw ? "m*" : "m");

        /// <summary>
        /// Mirror of the raw strings: the asterisk appears here for every data type other than Raw.
        /// </summary>
        public string XFiltered => $"{xFiltered:F3}" +
                                   (UsblData.UsblDataType == UsblData.UsblDataTypes.Raw ? "m" : "m*");

        public string YFiltered => $"{yFiltered:F3}" +
                                   (UsblData.UsblDataType == UsblData.UsblDataTypes.Raw ? "m" : "m*");

        public string ZFiltered => $"{zFiltered:F3}" +
                                   (UsblData.UsblDataType == UsblData.UsblDataTypes.Raw ? "m" : "m*");

        /// <summary>
        /// Slant range from offset 37 is not copied into UsblData and appears only as this text.
        /// </summary>
        public string SlantRange => $"{slantRange:F3}" + "m";

        /// <summary>
        /// Course is formatted from the stored number, while roll and pitch below go back through
        /// the Angle values in UsblData. None of the three carries a unit suffix.
        /// </summary>
        public string VesselCourse => $"{vesselCourse:F3}";

        public string VesselRoll => UsblData.VesselRoll.DecimalDegrees.ToString("F3");

        public string VesselPitch => UsblData.VesselPitch.DecimalDegrees.ToString("F3");

        public string HprTdBeamType
        {
            get
            {
                if (hprTdBeamType == 0)
                {
                    return "Wide";
                }
                if (hprTdBeamType == 1)
                {
                    return "Narrow";
                }
                return "Unknown";
            }
        }

        /// <summary>
        /// Codes 0 to 9 are listed; 10 and above read as Unknown.
        /// </summary>
        public string HprTdType
        {
            get
            {
                if (hprTdType == 0)
                {
                    return "30 kHz wide beam only";
                }
                if (hprTdType == 1)
                {
                    return "30 kHz wide\\medium beam";
                }
                if (hprTdType == 2)
                {
                    return "30 kHz wide\\arrow beam";
                }
                if (hprTdType == 3)
                {
                    return "30 kHz PMT-300, wide\\wide extended baseline";
                }
                if (hprTdType == 4)
                {
                    return "15 kHz wide\\medium";
                }
                if (hprTdType == 5)
                {
                    return "30 kHz LBL";
                }
                if (hprTdType == 6)
                {
                    return "15 kHz LBL";
                }
                if (hprTdType == 7)
                {
                    return "30 kHz SSBL NMT-301";
                }
                if (hprTdType == 8)
                {
                    return "30 kHz SSBL tracking td-er";
                }
                if (hprTdType == 9)
                {
                    return "30 kHz HiPAP";
                }

                return "Unknown";
            }
        }

        public string HprTdNum => $"{hprTdNum}";
        

        /// <summary>
        /// The 16-bit diagnostics word holds an error index in the low byte and a value in the high
        /// byte, and index zero means no error. For example, 0x1203 gives index 3 and value 0x12,
        /// producing Error index 3 (VRU error): 12. An index of 0x2A falls to the default branch
        /// and reads See manual.
        /// </summary>
        public string Diagnostics
        {
            get
            {
                var diagnosticsStr = string.Empty;

                // Diagnostics
                var errorIndex = ((diagnostics & 0xFF));

                if (errorIndex != 0)
                {
                    // Masking then shifting keeps the value within one byte, so the X2 format
                    // always prints exactly two hex digits.
                    var errorValue = ((diagnostics & 0xFF00) >> 8);

                    switch (errorIndex)
                    {
                        case 1:
                            diagnosticsStr = $"Error index {errorIndex} (HW reset): {errorValue:X2}";
                            break;
                        case 2:
                            diagnosticsStr = $"Error index {errorIndex} (Fatal transceiver error): {errorValue:X2}";
                            break;
                        case 3:
                            diagnosticsStr = $"Error index {errorIndex} (VRU error): {errorValue:X2}";
                            break;
                        case 4:
                            diagnosticsStr = $"Error index {errorIndex} (Gyro error): {errorValue:X2}";
                            break;
                        case 5:
                            diagnosticsStr = $"Error index {errorIndex} (External line error): {errorValue:X2}";
                            break;
                        case 6:
                            diagnosticsStr = $"Error index {errorIndex} (Transmitter error): {errorValue:X2}";
                            break;
                        case 7:
                            diagnosticsStr = $"Error index {errorIndex} (DSP error): {errorValue:X2}";
                            break;
                        case 8:
                            diagnosticsStr = $"Error index {errorIndex} (Tracking TD error): {errorValue:X2}";
                            break;
                        default:
                            diagnosticsStr = $"Error index {errorIndex} (See manual): {errorValue:X2}";
                            break;
                    }
                }
                // Only still empty when the index is zero, since every switch branch sets text.
                if (string.IsNullOrWhiteSpace(diagnosticsStr))
                {
                    diagnosticsStr = "No issues reported";
                }
                return diagnosticsStr;
            }
        }

        /// <summary>
        /// The standard deviation read from offset 59 into UsblDataAccuracy, shown in metres.
        /// </summary>
        public string StdDev => $"{UsblData.UsblDataAccuracy:F3}" + "m";

        #endregion "Properties"

        #region "Overrides"

        /// <summary>
        /// A new view model is built on every read rather than cached.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new Hpr400DataSentenceViewModel(this);

        #endregion "Overrides"

        #region Nested type: HprTDBeamTypes

        /// <summary>
        ///     Transducer Beam Type
        /// </summary>
        public enum HprTdBeamTypes
        {
            Unknown = 0,
            Wide = 1,
            Narrow = 2
        }

        #endregion

        #region Nested type: HprTDTypes

        /// <summary>
        ///     Transducer Type
        /// </summary>
        public enum HprTdTypes
        {
            Unknown = 0,
            WideOnly30khz = 1,
            WideMedium30khz = 2,
            WideNarrow30khz = 3,
            WideWideExtendedPmt300 = 4,
            WideMedium15khz = 5,
            Lbl30khz = 6,
            Lbl15khz = 7,
            SsblNmt30130khz = 8,
            Ssbl30khz = 9,
            Hipap30khz = 10
        }

        #endregion
    }
}
