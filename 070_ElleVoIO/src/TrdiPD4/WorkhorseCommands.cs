/*
 * Gathers the fixed command strings sent to the instrument: break, start pinging, save, the two
 * queries and factory default.
 */
namespace ElleVo.IO.TrdiPD4
{
    internal class WorkhorseCommands
    {
        public static string Break = "===";
        public static string StartPinging = "CS";
        public static string Save = "CK";
        public static string QueryBottom = "B?";
        public static string QueryWater = "W?";

        public static string FactoryDefault = "CR1";
    }
}
