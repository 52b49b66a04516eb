/*
 * Holds a fixed table of message-type names as plain strings. Eleven names appear twice, once
 * plain and once with a trailing 2, and the table also includes XPOS, the same text as
 * XPos.MacroName.
 */
namespace ElleVo.IO.Lodestar
{
    internal static class InputMessage
    {
        /// <summary>
        /// readonly fixes only the array reference; entries can still be overwritten by any code in
        /// the assembly.
        /// </summary>
        public static readonly string[] MessageTypes =
        {
            "USBL",
            "PRDDIGIQM",
            "PRDDIGIQPSI",
            "PRDDIGIQKPA",
            "PRDKELLBAR",
            "PRDSONDEPM",
            "PRDDPT",
            "PRDDIGIQO",
            "EVNEVIO",
            "PRDSVX2DBAR",
            "PRDXDEPTH",
            "PRDPSONPD",
            "PRDDIGIQM2",
            "PRDDIGIQPSI2",
            "PRDDIGIQKPA2",
            "PRDKELLBAR2",
            "PRDSONDEPM2",
            "PRDDPT2",
            "PRDDIGIQO2",
            "EVNEVIO2",
            "PRDSVX2DBAR2",
            "PRDXDEPTH2",
            "PRDPSONPD2",
            "DVL",
            "LBL",
            "GPS",
            "ZDA",
            "GGA",
            "GLL",
            "VTG",
            "VBW",
            "DTM",
            "GNS",
            "RMC",
            "GSA",
            "GST",
            "STN",
            "PSONBCN",
            "SUSBL",
            "PSIMSSB",
            "SVS",
            "PSONLBLBCN",
            "ACK",
            "LACS",
            "XPOS",
            "COMMAND"
        };
    }
}
