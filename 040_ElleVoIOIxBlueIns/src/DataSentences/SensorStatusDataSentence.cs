/*
 * Decodes a sensor-status sentence whose fields 2 and 3 carry two 32-bit hexadecimal words into
 * the flag enums LsbBits and MsbBits. The values are set once in the constructor and cannot be
 * changed from outside afterwards. The two string properties format them with Enum.ToString, which
 * lists the names of the set flags.
 */
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class SensorStatusDataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, StatusLsb, StatusMsb, MaxLength };

        public const string Header = "SORSTS";

        public SensorStatusDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            // The field is parsed as base 16, so "00000410" gives 0x410, which is
            // ACC_X_SATURATION_ERR and FOG_X_SATURATION_ERR. Non-hex text, more than eight hex
            // digits, or too few fields throw to the caller.
            uint sts = Convert.ToUInt32(split[(int)MessageFields.StatusLsb], 16);
            LsbStatus = (LsbBits)sts;
            uint sts2 = Convert.ToUInt32(split[(int)MessageFields.StatusMsb], 16);
            MsbStatus = (MsbBits)sts2;
        }

        public LsbBits LsbStatus { get; private set; }

        public MsbBits MsbStatus { get; private set; }

        /// <summary>
        /// Every bit of LsbBits has a name, so any non-zero value prints as a comma-separated list
        /// of names. Zero prints "0".
        /// </summary>
        public string SensorStatus1
        {
            get
            {
                return LsbStatus.ToString();
            }
        }

        /// <summary>
        /// MsbBits names only bits 0 to 11, 30 and 31. If any bit from 12 to 29 is set, ToString
        /// returns the decimal value instead of names.
        /// </summary>
        public string SensorStatus2
        {
            get
            {
                return MsbStatus.ToString();
            }
        }

        [Flags]
        public enum LsbBits : uint
        {
            DATA_READY_ERR = 1 << 0,
            SOURCE_POWER_CONTROL_ERR = 1 << 1,
            SOURCE_DIODE_ERR = 1 << 2,
            SOURCE_MODE_ERR = 1 << 3,
            ACC_X_SATURATION_ERR = 1 << 4,
            ACC_Y_SATURATION_ERR = 1 << 5,
            ACC_Z_SATURATION_ERR = 1 << 6,
            ACC_X_ACQ_ERR = 1 << 7,
            ACC_Y_ACQ_ERR = 1 << 8,
            ACC_Z_ACQ_ERR = 1 << 9,
            FOG_X_SATURATION_ERR = 1 << 10,
            FOG_Y_SATURATION_ERR = 1 << 11,
            FOG_Z_SATURATION_ERR = 1 << 12,
            FOG_X_VPI_ERR = 1 << 13,
            FOG_Y_VPI_ERR = 1 << 14,
            FOG_Z_VPI_ERR = 1 << 15,
            FOG_X_LOW_POWER = 1 << 16,
            FOG_Y_LOW_POWER = 1 << 17,
            FOG_Z_LOW_POWER = 1 << 18,
            FOG_X_ACQ_ERR = 1 << 19,
            FOG_Y_ACQ_ERR = 1 << 20,
            FOG_Z_ACQ_ERR = 1 << 21,
            FOG_X_CRC_ERR = 1 << 22,
            FOG_Y_CRC_ERR = 1 << 23,
            FOG_Z_CRC_ERR = 1 << 24,
            TEMP_ACQ_ERR = 1 << 25,
            TEMP_THRESHOLD_ERR = 1 << 26,
            DTEMP_THRESHOLD_ERR = 1 << 27,
            SENSOR_DATA_FIFO_WARNING = 1 << 28,
            SENSOR_DATA_FIFO_ERR = 1 << 29,
            SOURCE_POWER_ERR = 1 << 30,
            /// <summary>
            /// The (uint) cast is required because 1 &lt;&lt; 31 in int arithmetic is negative and
            /// cannot be a constant of a uint enum.
            /// </summary>
            SOURCE_RECEPTION_ERR = (uint)1 << 31,
        }

        [Flags]
        public enum MsbBits : uint
        {
            FOG_X_ERR = 1 << 0,
            FOG_Y_ERR = 1 << 1,
            FOG_Z_ERR = 1 << 2,
            SOURCE_ERR = 1 << 3,
            ACC_X_ERR = 1 << 4,
            ACC_Y_ERR = 1 << 5,
            ACC_Z_ERR = 1 << 6,
            TEMP_ERR = 1 << 7,
            DSP_OVERLOAD = 1 << 8,
            ERR_INIT_CAN_ACC_X = 1 << 9,
            ERR_INIT_CAN_ACC_Y = 1 << 10,
            ERR_INIT_CAN_ACC_Z = 1 << 11,
            DEGRADED_MODE = 1 << 30,
            FAILURE_MODE = (uint)1 << 31,
        }
    }
}
