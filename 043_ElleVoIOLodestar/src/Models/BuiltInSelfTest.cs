/*
 * Decodes a built-in self-test payload into a timestamp, a firmware value and five groups of
 * status bits. Each field is read with BitConverter at a fixed offset from the start of the
 * payload, in host byte order: the time in bytes 0–5, then 8-byte words at 6, 14, 22 and 30, a
 * 2-byte word at 38 and an 8-byte word at 40, so the layout spans 48 bytes. There is no length
 * check, so a short or bad buffer never reaches the caller as an exception.
 */
using System;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;
using ElleVo.ResourceLibrary;

namespace ElleVo.IO.Lodestar.Models
{
    /// <summary>
    /// SystemTime comes from the caller, while SonSystemTime is read from the payload, so the two
    /// times can differ for the same record.
    /// </summary>
    public class BuiltInSelfTest : DataSentence
    {
        /// <summary>
        /// All offsets are relative to offset, and count is passed only to the time parser. For
        /// example, with offset 10 the firmware word is read from bytes 16–23 of buffer.
        /// </summary>
        public BuiltInSelfTest(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            SystemTime = systemTime;
            // Any exception from a read is discarded: for example, BitConverter throws
            // ArgumentException when fewer than 8 bytes remain at the read position. Fields
            // assigned before the failing read keep their values, and every later field stays at
            // its default (0 or None), so a short buffer yields a partly filled object.
            try
            {
                SonSystemTime = Utilities.ParseUint48TimeSpan(buffer, offset, count);
                // The firmware value takes the full 8 bytes from offset+6 to offset+13, directly
                // after the 6-byte time.
                FwVer = BitConverter.ToUInt64(buffer, offset + (6));
                imuFlags = (ImuFlags)BitConverter.ToUInt64(buffer, offset + (14));
                commsFlags = (CommsFlags)BitConverter.ToUInt64(buffer, offset + (22));
                ccaFlags = (CcaFlags)BitConverter.ToUInt64(buffer, offset + (30));
                // The AHRS group is only two bytes (38–39), which is why the next group starts at
                // 40 and not at 46.
                ahrsFlags = (AhrsFlags)BitConverter.ToUInt16(buffer, offset + (38));
                ainsFlags = (AinsFlags)BitConverter.ToUInt64(buffer, offset + (40));
            }
            catch(Exception) { }
        }

        public TimeSpan SonSystemTime { get; set; }
        public ulong FwVer { get; set; }
        public ImuFlags imuFlags { get; set; }
        public CommsFlags commsFlags { get; set; }
        public CcaFlags ccaFlags { get; set; }
        public AhrsFlags ahrsFlags { get; set; }
        public AinsFlags ainsFlags { get; set; }
        
        /// <summary>
        /// A new view model wrapping this instance is created on every get.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new ViewModels.BuiltInSelfTestSentenceViewModel(this);

        /// <summary>
        /// Bits 19–31 are spare and bits 32–35 carry further conditions, so the full 64-bit read at
        /// offset 14 is needed to see them. None (0) means no bit is set.
        /// </summary>
        [Flags]
        public enum ImuFlags : ulong
        {
            None = 0,
            bNoGo = 1UL << 0,
            bISANotOk = 1UL << 1,
            bFWNotStarted = 1UL << 2,
            bGyroPwrNotOk = 1UL << 3,
            bXGyroProblem = 1UL << 4,
            bYGyroProblem = 1UL << 5,
            bZGyroProblem = 1UL << 6,
            bExtPwrNotOk = 1UL << 7,
            bBatteryNotOk = 1UL << 8,
            bRTCNotOk = 1UL << 9,
            bXAccelSensorTempNotOk = 1UL << 10,
            bYAccelSensorTempNotOk = 1UL << 11,
            bZAccelSensorTempNotOk = 1UL << 12,
            bXAccelCaseTempNotOk = 1UL << 13,
            bYAccelCaseTempNotOk = 1UL << 14,
            bZAccelCaseTempNotOk = 1UL << 15,
            bAccelRangeNotOk = 1UL << 16,
            bAHRSResultNotOk = 1UL << 17,
            bISATestModeEnabled = 1UL << 18,
            spare3 = 1UL << 19,
            spare4 = 1UL << 20,
            spare5 = 1UL << 21,
            spare6 = 1UL << 22,
            spare7 = 1UL << 23,
            spare8 = 1UL << 24,
            spare9 = 1UL << 25,
            spare10 = 1UL << 26,
            spare11 = 1UL << 27,
            spare12 = 1UL << 28,
            spare13 = 1UL << 29,
            spare14 = 1UL << 30,
            spare15 = 1UL << 31,
            bShutdownReq = 1UL << 32,
            bCurrentFlashNotUsed = 1UL << 33,
            bPICNotAuth = 1UL << 34,
            bOutputRestricted = 1UL << 35
        }

        /// <summary>
        /// Named bits cover all 64 positions, grouped by kind: UART receive and transmit, trigger
        /// inputs, UART errors, Ethernet and PTP, then UART parity, overrun and frame errors. Each
        /// of the five UARTs has one bit in each group.
        /// </summary>
        [Flags]
        public enum CommsFlags : ulong
        {
            None = 0,
            bUART0Rx = 1UL << 0,
            bUART1Rx = 1UL << 1,
            bUART2Rx = 1UL << 2,
            bUART3Rx = 1UL << 3,
            bUART4Rx = 1UL << 4,
            bUART0Tx = 1UL << 5,
            bUART1Tx = 1UL << 6,
            bUART2Tx = 1UL << 7,
            bUART3Tx = 1UL << 8,
            bUART4Tx = 1UL << 9,
            bTRIG1Rx = 1UL << 10,
            bTRIG2Rx = 1UL << 11,
            bTRIG3Rx = 1UL << 12,
            bTRIG4Rx = 1UL << 13,
            bUART0GeneralError = 1UL << 14,
            bUART1GeneralError = 1UL << 15,
            bUART2GeneralError = 1UL << 16,
            bUART3GeneralError = 1UL << 17,
            bUART4GeneralError = 1UL << 18,
            bUART0TxOverflowError = 1UL << 19,
            bUART1TxOverflowError = 1UL << 20,
            bUART2TxOverflowError = 1UL << 21,
            bUART3TxOverflowError = 1UL << 22,
            bUART4TxOverflowError = 1UL << 23,
            bTRIG1_RxOverrun = 1UL << 24,
            bTRIG2_RxOverrun = 1UL << 25,
            bTRIG3_RxOverrun = 1UL << 26,
            bTRIG4_RxOverrun = 1UL << 27,
            bSD = 1UL << 28,
            bETHERNET0_Rx = 1UL << 29,
            bETHERNET0_Tx = 1UL << 30,
            bETHERNET1_Rx = 1UL << 31,
            bETHERNET1_Tx = 1UL << 32,
            bETHERNET2_Rx = 1UL << 33,
            bETHERNET2_Tx = 1UL << 34,
            bETHERNET3_Rx = 1UL << 35,
            bETHERNET3_Tx = 1UL << 36,
            bETHERNET4_Rx = 1UL << 37,
            bETHERNET4_Tx = 1UL << 38,
            bETHERNET0_Error = 1UL << 39,
            bETHERNET1_Error = 1UL << 40,
            bETHERNET2_Error = 1UL << 41,
            bETHERNET3_Error = 1UL << 42,
            bETHERNET4_Error = 1UL << 43,
            bPTP_Rx = 1UL << 44,
            bPTP_Tx = 1UL << 45,
            bPTP_Error = 1UL << 46,
            bETHERNET_Reset = 1UL << 47,
            bMuxChecksumError = 1UL << 48,
            bUART0RxParityError = 1UL << 49,
            bUART1RxParityError = 1UL << 50,
            bUART2RxParityError = 1UL << 51,
            bUART3RxParityError = 1UL << 52,
            bUART4RxParityError = 1UL << 53,
            bUART0RxOverrunError = 1UL << 54,
            bUART1RxOverrunError = 1UL << 55,
            bUART2RxOverrunError = 1UL << 56,
            bUART3RxOverrunError = 1UL << 57,
            bUART4RxOverrunError = 1UL << 58,
            bUART0RxFrameError = 1UL << 59,
            bUART1RxFrameError = 1UL << 60,
            bUART2RxFrameError = 1UL << 61,
            bUART3RxFrameError = 1UL << 62,
            bUART4RxFrameError = 1UL << 63
        }

        /// <summary>
        /// Bits 24–31 have no names and bFWIssue sits at bit 32. A set unnamed bit stays in the
        /// value, and Enum.ToString then prints the number instead of flag names.
        /// </summary>
        [Flags]
        public enum CcaFlags : ulong
        {
            None = 0,
            bCurrentFlashUsed = 1UL << 0,
            bOldFlashUsed = 1UL << 1,
            bCurrentFactoryUsed = 1UL << 2,
            bOldFactoryUsed = 1UL << 3,
            bPICUserFactory = 1UL << 4,
            bPICUserEngineer = 1UL << 5,
            bPICUserCustomer = 1UL << 6,
            bPICIMUBitSet = 1UL << 7,
            bPICAppAll = 1UL << 8,
            bPICAppAHRSOnly = 1UL << 9,
            bPICAppOptUSBL = 1UL << 10,
            bPICAppDPINS = 1UL << 11,
            bPICAppSubsea = 1UL << 12,
            bPICAppGPSINS = 1UL << 13,
            bPICAppMetrology = 1UL << 14,
            bUARTStartupNotOk = 1UL << 15,
            bSDNotInit = 1UL << 16,
            bSDDeleteNOTOK = 1UL << 17,
            bTcvr1PwrNotOk = 1UL << 18,
            bTcvr2PwrNotOk = 1UL << 19,
            bTcvr1PwrTripped = 1UL << 20,
            bTcvr2PwrTripped = 1UL << 21,
            bBatteryChargeFault = 1UL << 22,
            bSDRW = 1UL << 23,
            bFWIssue = 1UL << 32
        }
        /// <summary>
        /// Sixteen bits wide to match the two-byte read at offset 38. Only bits 1–3 have meaningful
        /// names.
        /// </summary>
        [Flags]
        public enum AhrsFlags : ushort
        {
            None = 0,
            reserved = 1 << 0,
            bGCNotSettled = 1 << 1,
            bGCNotPosAided = 1 << 2,
            bGCNotVelAided = 1 << 3
        }
        /// <summary>
        /// Named bits are 0–5 and 32–36. The bits in between have no names, but they are kept in
        /// the 64-bit value read at offset 40.
        /// </summary>
        [Flags]
        public enum AinsFlags : ulong
        {
            None = 0,
            spare = 1UL << 0,
            bNotInit = 1UL << 1,
            bNoOrient = 1UL << 2,
            bNoVel = 1UL << 3,
            bNoPos = 1UL << 4,
            bNoDepth = 1UL << 5,
            bZMDBLarge = 1UL << 35,
            bPosLimit = 1UL << 32,
            bHdgInteg = 1UL << 33,
            bAttInteg = 1UL << 34,
            bGyroBLarge = 1UL << 35,
            bAccBLarge = 1UL << 36
        }

    }
}
