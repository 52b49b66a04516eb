using System;

namespace ElleVo.Common.Interfaces
{
    [Flags]
    public enum RawFileFormat
    {
        /// <summary>
        /// Bits start at 1 &lt;&lt; 1, so value 1 is unused; All is 2+4+8+16 = 30.
        /// </summary>
        ElleVo = 1 << 1,
        Raw = 1 << 2,

        TimeStampAscii = 1 << 3,
        RawAscii = 1 << 4,

        AllAscii = TimeStampAscii | RawAscii,
        Binary = ElleVo | Raw,
        All = ElleVo | Raw | TimeStampAscii | RawAscii,

        /// <summary>
        /// The names that ElleVo.IODevice's raw recording uses for the same formats: Raw4dn is the
        /// ElleVo raw file, RawData the plain raw file, TimeTag the time-stamped ASCII file and
        /// Ascii (ASCII) the plain ASCII file. Null, Video and RecordableType have no file writer.
        /// </summary>
        Raw4dn = ElleVo,
        RawData = Raw,
        TimeTag = TimeStampAscii,
        Ascii = RawAscii,
        ASCII = RawAscii,
        Null = 0,
        Video = 1 << 5,
        RecordableType = 1 << 6,

        /// <summary>
        /// Device names for the formats above: Sbf (the ULS laser's LAS telegrams) and SerialBin
        /// are recorded as plain raw bytes, NMEA0183, ZALLADEX_NMEA and Bathy2000Log (text lines) as
        /// plain ASCII.
        /// CdlGyro (CDL1/MiniRLG/MiniPos3/SR1) and CdlGyro2 (CDL2/JBlock) have a bit each, so that
        /// the two sentence structures stay apart. None means no recording format, as Null.
        /// </summary>
        Sbf = Raw,
        SerialBin = Raw,
        NMEA0183 = RawAscii,
        Bathy2000Log = RawAscii,
        ZALLADEX_NMEA = RawAscii,
        /// <summary>
        /// The Quavevik Evnevio sonar and its profiler send text lines, recorded as plain ASCII.
        /// </summary>
        QuavevikEvnevio = RawAscii,
        OctantTFP = RawAscii,
        CdlGyro = 1 << 7,
        CdlGyro2 = 1 << 8,
        /// <summary>
        /// Further device names: Nmea and S90 send text lines (plain ASCII); Em datagrams, the
        /// Passthrough bytes and Modbus AllPackets are recorded as plain raw bytes.
        /// </summary>
        Nmea = RawAscii,
        S90 = RawAscii,
        Em = Raw,
        Passthrough = Raw,
        AllPackets = Raw,
        /// <summary>
        /// The Hydrins INS formats: NmeaFile and TAH text lines as plain ASCII; BinFile, the StdBin
        /// binary frames and the TMS CCV IMBAT binary frames as plain raw bytes.
        /// </summary>
        NmeaFile = RawAscii,
        TAH = RawAscii,
        BinFile = Raw,
        StdBin = Raw,
        TmsCcv = Raw,
        /// <summary>
        /// Further device names: the BlueView sonar images (both image types), the HaloCam and other
        /// binary frames are recorded as plain raw bytes; PSONALL TEXT and the Valeport SV lines as
        /// plain ASCII.
        /// </summary>
        BlueViewBoth = Raw,
        HaloCam = Raw,
        UnknownBinary = Raw,
        TEXT = RawAscii,
        ValeportSV = RawAscii,
        /// <summary>
        /// Further device names: the Belravex CDE and LCE lines, the Telvalor Hypermag lines and
        /// the pipelay NMEA input as plain ASCII; the R2Sonic and S7K multibeam datagrams and the
        /// POS MV group records (Xtf) as plain raw bytes.
        /// </summary>
        CDE = RawAscii,
        LceOutput = RawAscii,
        Telvalor = RawAscii,
        NMEA = RawAscii,
        MBES = Raw,
        S7K = Raw,
        Xtf = Raw,
        /// <summary>
        /// JSON messages (the Fusion 2 client) are recorded as plain ASCII.
        /// </summary>
        JSON = RawAscii,
        /// <summary>
        /// The iXblue INS: its comma-separated text lines as plain ASCII, its AUV binary stream as
        /// plain raw bytes.
        /// </summary>
        COMMA_SEPARATED = RawAscii,
        IXSEA_AUV = Raw,
        /// <summary>
        /// The Lodestar's multiplexed binary frames are recorded as plain raw bytes.
        /// </summary>
        SentenceFormatMultiplex = Raw,
        /// <summary>
        /// The ROV drivers: the CMR2 (AsciiMixed), LANBEDEX LEXT1 and SeaPlow (SerialLine) text
        /// lines as plain ASCII; NavParseRaw, the LANBEDEX device's format before a message type is
        /// chosen, as plain raw bytes.
        /// </summary>
        AsciiMixed = RawAscii,
        LANBEDEX_Lext1 = RawAscii,
        SerialLine = RawAscii,
        NavParseRaw = Raw,
        None = Null
    }
}
