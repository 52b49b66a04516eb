using System;

namespace ElleVo.IO.Lodestar.Config
{
    /// <summary>
    /// The Lodestar command language's spelling of values, as its configuration listing shows
    /// them ("OP 1 EN 1", "OP 1 SER 115200 8 N 1", "OP 2 PROT 485H", "SVS TYPE PSONSS",
    /// "IN 1 MSG + PRDXDEPTH"), both ways.
    /// </summary>
    internal static class LodestarStringExtensions
    {
        public static string ToLodestarString(this bool value) => value ? "1" : "0";

        public static bool FromLodestarBool(this string value) => value == "1";

        public static string ToLodestarString(this LodestarParity value)
        {
            switch (value)
            {
                case LodestarParity.Odd:
                    return "O";
                case LodestarParity.Even:
                    return "E";
                default:
                    return "N";
            }
        }

        public static LodestarParity ToLodestarParity(this string value)
        {
            switch (value)
            {
                case "O":
                    return LodestarParity.Odd;
                case "E":
                    return LodestarParity.Even;
                case "N":
                    return LodestarParity.None;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Unknown parity");
            }
        }

        public static string ToLodestarString(this UartMode value)
        {
            switch (value)
            {
                case UartMode.Rs485H:
                    return "485H";
                case UartMode.Rs485F:
                    return "485F";
                default:
                    return "232";
            }
        }

        public static UartMode ToUartMode(this string value)
        {
            switch (value)
            {
                case "232":
                    return UartMode.Rs232;
                case "485H":
                    return UartMode.Rs485H;
                case "485F":
                    return UartMode.Rs485F;
                default:
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Unknown UART mode");
            }
        }

        public static string ToLodestarString(this SvsType value) => value.ToString().ToUpperInvariant();

        public static SvsType ToSvsType(this string value) => (SvsType)Enum.Parse(typeof(SvsType), value, true);

        public static string ToLodestarString(this PpsPort value) => value.ToString().ToUpperInvariant();

        public static PpsPort ToLodestarPpsPort(this string value) => (PpsPort)Enum.Parse(typeof(PpsPort), value, true);

        public static string ToLodestarString(this PressureDepthMessageType value) => value.ToString();
    }
}
