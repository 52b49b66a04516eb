/*
 * Decodes a system-status sentence whose fields 2 and 3 are 32-bit hexadecimal words into the
 * LsbBits and MsbBits flag enums. The stored values can be read or overwritten through the
 * properties. SystemStatus and SystemStatus2 format them with Enum.ToString, which lists the names
 * of the set flags.
 */
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class StatusDataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, StatusLsb, StatusMsb, MaxLength };

        public const string Header = "STATUS";

        private LsbBits lsbStatus;
        private MsbBits msbStatus;

        public StatusDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            // The field is parsed as base 16, so "00000102" gives 0x102, which is INPUT_A_ERR and
            // INPUT_R_ACTIVITY. Malformed text or missing fields throw out of the constructor,
            // since nothing catches the exception.
            uint sts = Convert.ToUInt32(split[(int)MessageFields.StatusLsb], 16);
            lsbStatus = (LsbBits)sts;
            uint sts2 = Convert.ToUInt32(split[(int)MessageFields.StatusMsb], 16);
            msbStatus = (MsbBits)sts2;
        }

        public LsbBits LsbStatus { get { return lsbStatus; } set { lsbStatus = value; } }

        public MsbBits MsbStatus { get { return msbStatus; } set { msbStatus = value; } }

        /// <summary>
        /// LsbBits has no names for bits 23, 25 and 31. If any of them is set, this string becomes
        /// the decimal value rather than flag names.
        /// </summary>
        public string SystemStatus
        {
            get
            {
                return lsbStatus.ToString();
            }
        }

        /// <summary>
        /// MsbBits has no names for bits 13, 17, 22, 25 and 31, with the same effect on this
        /// string.
        /// </summary>
        public string SystemStatus2
        {
            get
            {
                return msbStatus.ToString();
            }
        }

        [Flags]
        public enum MsbBits : uint
        {
            DVL_BT_DETECTED = 1 << 0,
            DVL_WT_DETECTED = 1 << 1,
            GPS_DETECTED = 1 << 2,
            GPS2_DETECTED = 1 << 3,
            USBL_DETECTED = 1 << 4,
            LBL_DETECTED = 1 << 5,
            DEPTH_DETECTED = 1 << 6,
            EMLOG_DETECTED = 1 << 7,
            DMI_DETECTED = 1 << 8,
            UTC_DETECTED = 1 << 9,
            ALTITUDE_DETECTED = 1 << 10,
            PPS_DETECTED = 1 << 11,
            ZUP_MODE_ACTIVATED = 1 << 12,
            /// <summary>
            /// The shifts give bit positions in the word, not a dense sequence, so bit 13 has no
            /// member.
            /// </summary>
            MANUAL_GPS_DETECTED = 1 << 14,
            CTD_DETECTED = 1 << 15,
            SIMULATION_MODE = 1 << 16,
            DSP_INCOMPATIBILITY = 1 << 18,
            HEADING_ALERT = 1 << 19,
            POSITION_ALERT = 1 << 20,
            WAIT_FOR_POSITION = 1 << 21,
            POLAR_MODE = 1 << 23,
            INTERNAL_LOG = 1 << 24,
            DOV_CORR_DETECTED = 1 << 26,
            MPC_OVERLOAD = 1 << 27,
            POWER_SUPPLY_FAILURE = 1 << 28,
            RD_MODE = 1 << 29,
            CONFIGURATION_SAVED = (uint)1 << 30,
        }

        [Flags]
        public enum LsbBits : uint
        {
            SERIAL_IN_R_ERR = 1 << 0,
            INPUT_A_ERR = 1 << 1,
            INPUT_B_ERR = 1 << 2,
            INPUT_C_ERR = 1 << 3,
            INPUT_D_ERR = 1 << 4,
            INPUT_E_ERR = 1 << 5,
            INPUT_F_ERR = 1 << 6,
            INPUT_G_ERR = 1 << 7,
            INPUT_R_ACTIVITY = 1 << 8,
            INPUT_A_ACTIVITY = 1 << 9,
            INPUT_B_ACTIVITY = 1 << 10,
            INPUT_C_ACTIVITY = 1 << 11,
            INPUT_D_ACTIVITY = 1 << 12,
            INPUT_E_ACTIVITY = 1 << 13,
            INPUT_F_ACTIVITY = 1 << 14,
            INPUT_G_ACTIVITY = 1 << 15,
            OUTPUT_R_FULL = 1 << 16,
            OUTPUT_A_FULL = 1 << 17,
            OUTPUT_B_FULL = 1 << 18,
            OUTPUT_C_FULL = 1 << 19,
            OUTPUT_D_FULL = 1 << 20,
            OUTPUT_E_FULL = 1 << 21,
            ETHERNET_PORT_FULL = 1 << 22,
            INTERNAL_TIME_USED = 1 << 24,
            ETHERNET_PORT_ACTIVITY = 1 << 26,
            PULSE_IN_A_ACTIVITY = 1 << 27,
            PULSE_IN_B_ACTIVITY = 1 << 28,
            PULSE_IN_C_ACTIVITY = 1 << 29,
            PULSE_IN_D_ACTIVITY = (uint)1 << 30,
        }
    }
}
