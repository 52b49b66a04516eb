/*
 * Converts a SecureString to a plain managed string, giving an empty string for null.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ElleVo.AppCore.License.SoftwareKey.Models
{
    internal static class Extensions
    {
        public static string ToUnsecureString(this SecureString securePassword)
        {
            if (securePassword == null)
                return string.Empty;

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                // The unmanaged copy is zeroed and freed on every path, including when copying
                // throws.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }
    }
}
