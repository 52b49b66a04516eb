// Stand-in for ProcessPrivileges: reads a privilege's state from the process token through advapi32.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace ProcessPrivileges
{
    /// <summary>
    /// Privilege queries on a process. Where the token cannot be read (no Windows), the privilege
    /// counts as removed.
    /// </summary>
    public static class ProcessExtensions
    {
        private const uint TokenQuery = 0x0008;
        private const int TokenPrivilegesClass = 3;
        private const uint SePrivilegeEnabled = 0x00000002;

        public static PrivilegeState GetPrivilegeState(this Process process, Privilege privilege)
        {
            if (process == null)
                throw new ArgumentNullException(nameof(process));
            // Off Windows NT this stub answers Removed without any native call, where the
            // ProcessPrivileges library makes its advapi32 calls on any platform and so fails
            // there.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return PrivilegeState.Removed;

            if (!NativeMethods.LookupPrivilegeValue(null, GetName(privilege), out var luid))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            if (!NativeMethods.OpenProcessToken(process.Handle, TokenQuery, out var token))
                throw new Win32Exception(Marshal.GetLastWin32Error());
            try
            {
                NativeMethods.GetTokenInformation(token, TokenPrivilegesClass, IntPtr.Zero, 0, out var length);
                var buffer = Marshal.AllocHGlobal(length);
                try
                {
                    if (!NativeMethods.GetTokenInformation(token, TokenPrivilegesClass, buffer, length, out length))
                        throw new Win32Exception(Marshal.GetLastWin32Error());

                    // TOKEN_PRIVILEGES: a count, then LUID_AND_ATTRIBUTES entries of 12 bytes.
                    int count = Marshal.ReadInt32(buffer);
                    for (int i = 0; i < count; i++)
                    {
                        int offset = 4 + i * 12;
                        uint low = (uint)Marshal.ReadInt32(buffer, offset);
                        int high = Marshal.ReadInt32(buffer, offset + 4);
                        uint attributes = (uint)Marshal.ReadInt32(buffer, offset + 8);
                        if (low == luid.LowPart && high == luid.HighPart)
                            return (attributes & SePrivilegeEnabled) != 0 ? PrivilegeState.Enabled : PrivilegeState.Disabled;
                    }
                    return PrivilegeState.Removed;
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            finally
            {
                NativeMethods.CloseHandle(token);
            }
        }

        private static string GetName(Privilege privilege)
        {
            switch (privilege)
            {
                case Privilege.SystemTime: return "SeSystemtimePrivilege";
                default: throw new ArgumentOutOfRangeException(nameof(privilege));
            }
        }

        private static class NativeMethods
        {
            [StructLayout(LayoutKind.Sequential)]
            public struct Luid
            {
                public uint LowPart;
                public int HighPart;
            }

            [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool LookupPrivilegeValue(string systemName, string name, out Luid luid);

            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

            [DllImport("advapi32.dll", SetLastError = true)]
            public static extern bool GetTokenInformation(IntPtr tokenHandle, int tokenInformationClass, IntPtr tokenInformation, int tokenInformationLength, out int returnLength);

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool CloseHandle(IntPtr handle);
        }
    }
}
