/*
 * Sets the Windows system clock through kernel32 SetSystemTime and checks, through
 * ProcessPrivileges, whether the current process holds the SystemTime privilege.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using ProcessPrivileges;

namespace ElleVo.TimeSync.Models
{
    internal class Win32SystemTime
    {
        /// <summary>
        /// Any state other than Removed counts, so a privilege that is present but disabled still
        /// returns true.
        /// </summary>
        public static bool ProcessHasSystemTimePrivileges()
        {
            using (var process = Process.GetCurrentProcess())
                return process.GetPrivilegeState(Privilege.SystemTime) != PrivilegeState.Removed;
        }

        [SecurityPermission(SecurityAction.LinkDemand)]
        public static void SetClock(DateTime dateTime)
        {
            // SetSystemTime expects UTC. ToUniversalTime treats Unspecified as local time.
            if (dateTime.Kind != DateTimeKind.Utc) dateTime = dateTime.ToUniversalTime();

            // DayOfWeek is left at 0, and ticks below one millisecond are dropped.
            var systemTime = new NativeMethods.SystemTime
            {
                Year = Convert.ToUInt16(dateTime.Year),
                Month = Convert.ToUInt16(dateTime.Month),
                Day = Convert.ToUInt16(dateTime.Day),
                Hour = Convert.ToUInt16(dateTime.Hour),
                Minute = Convert.ToUInt16(dateTime.Minute),
                Second = Convert.ToUInt16(dateTime.Second),
                Millisecond = Convert.ToUInt16(dateTime.Millisecond)
            };

            // A false result is turned into a Win32Exception carrying the last error, which is
            // captured because SetLastError is true on the import.
            if (!NativeMethods.SetSystemTime(ref systemTime))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        internal static class NativeMethods
        {
            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool SetSystemTime(ref SystemTime sysTime);

            /// <summary>
            /// Marshalled with sequential layout, so these eight ushort fields must keep the order
            /// of the Win32 SYSTEMTIME structure.
            /// </summary>
            public struct SystemTime
            {
                public ushort Year;
                public ushort Month;
                public ushort DayOfWeek;
                public ushort Day;
                public ushort Hour;
                public ushort Minute;
                public ushort Second;
                public ushort Millisecond;
            };
        }
    }
}
