/*
 * Holds the enumerations shared by the IxBlue INS sentence and configuration code, and no logic. A
 * member without an explicit value takes the previous value plus one, so its integer depends on
 * declaration order. Members with explicit values fix the integer each name converts to and from.
 * Reordering or inserting members therefore changes what stored or transmitted integers mean.
 */
using System;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    #region Public Enumerations

    /// <summary>
    /// None is 0, and A through G follow as 1 through 7.
    /// </summary>
    public enum Port
    {
        None = 0,

        A,

        B,

        C,

        D,

        E,

        F,

        G
    }
    public enum Device
    {
        None,
        Serial,
        Ethernet
    }

    /// <summary>
    /// The values are positions in the list, not rates. b600 is 0 and b460800 is 10, so casting to
    /// int gives the index, not the baud figure.
    /// </summary>
    public enum BaudRate
    {
        b600,

        b1200,

        b2400,

        b4800,

        b9600,

        b19200,

        b38400,

        b57600,

        b115200,

        b230400,

        b460800,
    };

    public enum Parity
    {
        None = 0,

        Even = 1,

        Odd = 2,
    };

    /// <summary>
    /// Half is 0, so a default or zero value selects Half rather than One.
    /// </summary>
    public enum StopBits
    {
        Half = 0,

        One = 1,

        OnePointFive = 2,

        Two = 3,
    };

    public enum Protocol
    {
        NONE = 0,

        RDI_PD6 = 1,

        RDI_PD4 = 2,

        GPS = 3,

        MICRO_IN = 4,

        SVP_70 = 5,

        EM_LOG_VBW = 6,

        PAROSCIENTIFIC = 7,

        APOS_PSIMSSB = 8,

        HALLIBURTON = 9,

        USBL_LBL_CTD = 10,

        SOC_AUTOSUB = 11,

        EXT_SENSOR_BIN = 12,

        POSIDONIA = 13,

        USBL_INPUT = 14,

        SEAKING_700 = 15,

        EM_LOG_VHW = 16,

        LOG_VHW = 17,

        AUVG_3000 = 18,

        SENIN = 19,

        MINI_SVS = 20,

        CTD_SBE = 21,

        GAPS_STD = 22,

        RDI_PD0 = 23,

        SVX2 = 24,

        EIVA = 25,

        DCN_STD_LOCH = 26,

        IXSEA_AUV = 27,

        APOS_PSIM_LBP = 28,

        RAMSES_PP = 29,

        USBLBOX_PP = 30,

        RDI_PD3 = 31,

        RDI_PD3_RT = 32,

        PRESSURE_SENSOR = 33,

        Reserved = 34,

        STD_NMEA = 35,

        STDBIN = 36,

        SBE49 = 37,

        NRK_DF21 = 38,

        TERPS8000 = 39,

        /// <summary>
        /// MaxLength takes the value 40, one past TERPS8000, which equals the number of members
        /// before it.
        /// </summary>
        MaxLength,
    };

    public enum AltitudeMode
    {
        None = 0,

        GPS = 1,

        Depth = 2,

        Hydro = 3,

    };

    /// <summary>
    /// USBL1 is 0, so a beacon numbered n in a USBL sentence maps to n - 1 (see
    /// IxSeaUsblDataSentence).
    /// </summary>
    public enum UsblBeacon
    {
        USBL1 = 0,

        USBL2 = 1,

        USBL3 = 2,
    };

    public enum CouplingMode
    {
        NotCoupled = 0,

        Coupled = 1,
    };

    public enum IpInputMode
    {
        TCPServer = 0,

        TCPClient = 1,

        UDPPointToPoint = 2,

        UDPBroadcast = 3,

        UDPMultiCast = 4,
    };

    public enum Filter
    {
        ForcedMode = 0,

        Off = 1,

        On = 2,

        Manual = 3,
    };

    public enum PhinsZuptMode
    {
        None = 0,

        Static10Ms = 1,

        Static0P1Ms = 2,

        AutoStatic0P01Ms = 3,

        AutoStaticBench0P01Ms = 4,

        FixedPosition = 5,
    };

    /// <summary>
    /// Matches PhinsZuptMode up to 4 and differs from 5 on. ANC takes 5 and FixedPosition moves to
    /// 6, so casting between the two enums changes the meaning of those values.
    /// </summary>
    public enum LandInsZuptMode
    {
        None = 0,

        Static10Ms = 1,

        Static0P1Ms = 2,

        AutoStatic0P01Ms = 3,

        AutoStaticBench0P01Ms = 4,

        ANC = 5,

        FixedPosition = 6,
    };

    public enum StartConfig
    {
        ImmediateRun = 0,

        WaitForPosition = 1,

        RestorePosition = 2,

        RestoreAttitude = 3,

        EmulationMode = 4,
    };

    public enum DeadReckoningConfig
    {
        StopAndIgnore = 0,

        StartReset = 1,

        StopSave = 2,
    };

    public enum SeaState
    {
        Slight = 0,

        Moderate = 1,

        Rough = 2,

        HarborsAndChannels = 3,
    };


    /// <summary>
    /// The single-bit members run from 1 to 512. AllGPS is 3, AllUSBL is 16 + 32 + 64 = 112, and
    /// All is 1023, every defined bit.
    /// </summary>
    [Flags]
    public enum ProtocolDevices
    {
        None = 0,

        GPS1 = (1 << 0),

        GPS2 = (1 << 1),

        LBL = (1 << 2),

        DVL = (1 << 3),

        USBL1 = (1 << 4),

        USBL2 = (1 << 5),

        USBL3 = (1 << 6),

        CTD = (1 << 7),

        DEPTH = (1 << 8),

        UTC = (1 << 9),

        AllGPS = GPS1 | GPS2,

        AllUSBL = USBL1 | USBL2 | USBL3,

        All = GPS1 | GPS2 | LBL | DVL | USBL1 | USBL2 | USBL3 | CTD | DEPTH | UTC,
    };

    #endregion Public Enumerations
}
