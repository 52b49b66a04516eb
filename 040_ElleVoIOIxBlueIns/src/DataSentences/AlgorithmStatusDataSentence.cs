/*
 * Decodes an algorithm-status sentence whose third and fourth comma-separated fields hold two
 * 32-bit hexadecimal words. The words become the flag enums LsbBits and MsbBits. The constructor
 * decodes both words once. The properties then read or overwrite the stored values, and the two
 * string properties format them with Enum.ToString, which lists the names of the set flags.
 */
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class AlgorithmStatusDataSentence : NmeaSentence
    {
        /// <summary>
        /// Positions in the split array are Header 0, SubType 1, StatusLsb 2 and StatusMsb 3.
        /// MaxLength is 4, the number of fields.
        /// </summary>
        public enum MessageFields { Header, SubType, StatusLsb, StatusMsb, MaxLength };

        public const string Header = "ALGSTS";

        private LsbBits lsbStatus;
        private MsbBits msbStatus;

        public AlgorithmStatusDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            // The field is parsed as base 16, so "00002003" gives 0x2003, which is NAVIGATION,
            // ALIGNMENT and GPS_VALID. Non-hex text, more than eight hex digits, or too few fields
            // throw, and nothing here catches the exception.
            uint sts = Convert.ToUInt32(split[(int)MessageFields.StatusLsb], 16);
            lsbStatus = (LsbBits)sts;
            uint sts2 = Convert.ToUInt32(split[(int)MessageFields.StatusMsb], 16);
            msbStatus = (MsbBits)sts2;
        }

        public LsbBits LsbStatus { get { return lsbStatus; } set { lsbStatus = value; } }

        public MsbBits MsbStatus { get { return msbStatus; } set { msbStatus = value; } }

        /// <summary>
        /// For 0x2003 this returns "NAVIGATION, ALIGNMENT, GPS_VALID". A zero word returns "0"
        /// because no member has the value zero.
        /// </summary>
        public string AlgorithmStatus1
        {
            get
            {
                return lsbStatus.ToString();
            }
        }

        /// <summary>
        /// MsbBits has no names for bits 8 to 11. If any of them is set, ToString returns the
        /// decimal value instead of flag names.
        /// </summary>
        public string AlgorithmStatus2
        {
            get
            {
                return msbStatus.ToString();
            }
        }

        [Flags]
        public enum MsbBits : uint
        {
            WATERTRACK_RECEIVED = 1 << 0,
            WATERTRACK_VALID = 1 << 1,
            WATERTRACK_WAITING = 1 << 2,
            WATERTRACK_REJECTED = 1 << 3,
            GPS2_RECEIVED = 1 << 4,
            GPS2_VALID = 1 << 5,
            GPS2_WAITING = 1 << 6,
            GPS2_REJECTED = 1 << 7,
            ALTITUDE_RECEIVED = 1 << 12,
            ALTITUDE_VALID = 1 << 13,
            ALTITUDE_WAITING = 1 << 14,
            ALTITUDE_REJECTED = 1 << 15,
            ZUPT_MODE_ACTIVATED = 1 << 16,
            ZUPT_MODE_VALID = 1 << 17,
            AUTOSTATICBENCH_ZUPT_MODE = 1 << 18,
            AUTOSTATICBENCH_ZUPT_VALID = 1 << 19,
            STATIC_CONVERGENCE_ON = 1 << 20,
            STATIC_CONV_GO_TO_NAV = 1 << 21,
            FAST_ALIGNEMENT = 1 << 22,
            EMULATION_MODE = 1 << 23,
            EMLOG_RECEIVED = 1 << 24,
            EMLOG_VALID = 1 << 25,
            EMLOG_WAITING = 1 << 26,
            EMLOG_REJECTED = 1 << 27,
            MANUALGPS_RECEIVED = 1 << 28,
            MANUALGPS_VALID = 1 << 29,
            MANUALGPS_WAITING = 1 << 30,
            /// <summary>
            /// The (uint) cast is needed because 1 &lt;&lt; 31 in int arithmetic is negative and
            /// cannot be a constant of a uint enum.
            /// </summary>
            MANUALGPS_REJECTED = (uint)1 << 31,
        }

        [Flags]
        public enum LsbBits : uint
        {
            NAVIGATION = 1 << 0,
            ALIGNMENT = 1 << 1,
            FINE_ALIGNMENT = 1 << 2,
            DEAD_RECKONING = 1 << 3,
            GPS_ALTITUDE = 1 << 4,
            DEPTHSENSOR_ALTITUDE = 1 << 5,
            ZERO_ALTITUDE = 1 << 6,
            HYDRO_ALTITUDE = 1 << 7,
            LOG_RECEIVED = 1 << 8,
            LOG_VALID = 1 << 9,
            LOG_WAITING = 1 << 10,
            LOG_REJECTED = 1 << 11,
            GPS_RECEIVED = 1 << 12,
            GPS_VALID = 1 << 13,
            GPS_WAITING = 1 << 14,
            GPS_REJECTED = 1 << 15,
            USBL_RECEIVED = 1 << 16,
            USBL_VALID = 1 << 17,
            USBL_WAITING = 1 << 18,
            USBL_REJECTED = 1 << 19,
            DEPTH_RECEIVED = 1 << 20,
            DEPTH_VALID = 1 << 21,
            DEPTH_WAITING = 1 << 22,
            DEPTH_REJECTED = 1 << 23,
            LBL_RECEIVED = 1 << 24,
            LBL_VALID = 1 << 25,
            LBL_WAITING = 1 << 26,
            LBL_REJECTED = 1 << 27,
            ALTITUDE_SATURATION = 1 << 28,
            SPEED_SATURATION = 1 << 29,
            INTERPOLATION_MISSED = 1 << 30,
            HEAVE_INITIALISATION = (uint)1 << 31,
        }
    }
}
