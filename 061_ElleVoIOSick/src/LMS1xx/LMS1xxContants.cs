/*
 * Static range limits: scan angles from -45 to 225 degrees, 2 to 100 mean-filter scans, and output
 * intervals from 1 to 50000.
 */
namespace ElleVo.IO.Sick.LMS1xx
{
    internal static class LMS1xxContants
    {
        public static int MinAngleDegrees = -45;
        public static int MaxAngleDegrees = 225;

        public static ushort MinNumberMeanScans = 2;
        public static ushort MaxNumberMeanScans = 100;

        public static ushort MinOutputInterval = 1;
        public static ushort MaxOutputInterval = 50000;

    }


}
