/*
 * Checks a dongle serial number against the static Members array by linear scan.
 */
using System.Linq;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    internal static class WhiteList
    {
        public static ushort[] Members = { 124 };

        public static bool IsWhiteListed(this ushort serialNumber) => Members.Any(sn => sn == serialNumber);
    }
}
