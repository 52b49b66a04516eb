/*
 * Extension methods that split a space-separated device reply into tokens and read typed values
 * from those tokens by position. Numeric fields are parsed with the invariant culture. Lever arms
 * are read as metres and mounting angles as degrees. The remote heave keyword maps FULL and ROT;
 * any other text is traced and treated as FULL.
 */
using System.Diagnostics;
using System.Globalization;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar.Models
{
    static class Helpers
    {
        public static string[] SplitMessage(this string message)
        {
            // Trim removes only the outer whitespace, so two spaces inside the message produce an
            // empty token and shift every later field index by one.
            return message.Trim().Split(' ');
        }

        public static bool CheckSys(this string[] args)
        {
            return args.GetField(SysFields.SYS) == "SYS";
        }

        public static string GetField(this string[] args, SysFields field)
        {
            // The enum value is used directly as the array index, so a short reply throws
            // IndexOutOfRangeException.
            return args[(int) field];
        }

        private static double GetDouble(this string[] args, int field)
        {
            // Parses with the invariant culture and throws on bad text.
            return double.Parse(args[field], CultureInfo.InvariantCulture);
        }

        public static Length GetLeverArm(this string[] args, int field)
        {
            return Length.FromMetres(args.GetDouble(field));
        }

        public static Angle GetMountingAngle(this string[] args, int field)
        {
            return Angle.FromDegrees(args.GetDouble(field));
        }

        public static RemoteHeaveType GetRemoveHeaveType(this string[] args, int field)
        {
            var removeHeaveType = args[field];
            switch (removeHeaveType)
            {
                case "FULL":
                    return RemoteHeaveType.FULL;
                case "ROT":
                    return RemoteHeaveType.ROT;
                default:
                    Trace.WriteLine("Remote Heave type of " + removeHeaveType + " unknown");
                    return RemoteHeaveType.FULL;
            }
        }

        public static bool GetFilterState(this string[] args, int field)
        {
            return args[field] == "FILTER";
        }

    }
}
