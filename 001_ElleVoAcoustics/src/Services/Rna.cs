/*
 * Turns an input string into a 24-character upper-case string by passing it to a native Transform
 * routine. The routine comes from Rna64.DLL in a 64-bit process and from Rna32.dll otherwise.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ElleVo.Acoustics.Services
{
    public static class Rna
    {
        public static string GenPK(string rn)
        {
            // The buffer gives the native routine 256 characters of room to write its output.
            StringBuilder ak = new StringBuilder(256);
            if (Environment.Is64BitProcess)
            {
                Rna64.Transform(rn, ak);
            }
            else
            {
                Rna32.Transform(rn, ak);
            }
            // Only the first 24 characters are kept. ToString(0, 24) throws
            // ArgumentOutOfRangeException if the routine wrote fewer.
            return ak.ToString(0, 24).ToUpper();
        }

        static class Rna32
        {
            [DllImport("Rna32.dll", CharSet = CharSet.Ansi, EntryPoint = "?Transform@@YGXPAD0@Z")]
            internal static extern void Transform(String encryptedRandomKey, StringBuilder encryptedAuthKey);
        }

        static class Rna64
        {
            [DllImport("Rna64.DLL", CharSet = CharSet.Ansi, EntryPoint = "?Transform@@YAXPEAD0@Z")]
            internal static extern void Transform(String encryptedRandomKey, StringBuilder encryptedAuthKey);
        }
    }
}
