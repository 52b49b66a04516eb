/*
 * Enumerations for Lodestar configuration values used by the port and settings code; most are
 * internal, while PressureDepthMessageType and GpsQuality are public.
 */
namespace ElleVo.IO.Lodestar.Config
{
    /// <summary>
    /// The numeric value is what AddOutputMessageAsync sends after SRC, so AHRS goes out as 0 and
    /// INS as 1; reordering the members changes the command.
    /// </summary>
    internal enum MessageSource
    {
        AHRS,
        INS
    }

    internal enum LodestarParity
    {
        Odd,
        Even,
        None
    }

    internal enum SusblTimeSource
    {
        AUTO,
        TTAG,
        TOA,
    }

    internal enum SvsType
    {
        None,
        Manual,
        Valeport,
        PSONSS,
        Auto,
    }

    internal enum TimeSystemSource
    {
        NONE,
        ZDA,
        ZDA_1PPS,
    }

    internal enum PpsMode
    {
        NONE,
        BEFORE,
        TOA,
        AFTER,
    }

    internal enum PpsPort
    {
        None,
        C1,
        C2,
        T1,
        T2
    }

    public enum PressureDepthMessageType
    {
        PRDXDEPTH,
        PRDDIGIQM,
        PRDDIGIQPSI,
        PRDDIGIQKPA,
        PRDKELLBAR,
        PRDSONDEPM,
        PRDDPT,
        EVNEVIO,
        PRDSVX2DBAR,
    }

    internal enum DvlOutputFormat
    {
        Ascii,
        Binary
    }

    internal enum UartMode
    {
        Rs232,
        Rs485H,
        Rs485F
    }

    /// <summary>
    /// Members carry explicit values 0 to 5, so their order in this list does not affect the
    /// numbers.
    /// </summary>
    internal enum UdpOutputFields
    {
        OP = 0,
        Id = 1,
        NET = 2,
        UDP = 3,
        Destination = 4,
        Command = 5,
    }

    public enum GpsQuality
    {
        Invalid,
        SinglePoint,
        Differential,
        Three,
        RtkFixed,
        RtkFloat,
        Other,
    }
}
