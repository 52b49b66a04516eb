using System.Linq;

namespace ElleVo.AppCore.License.KeyLok.Models
{
    /// <summary>
    /// Serial numbers of keys that are refused whatever their registers hold, matched by exact
    /// value.
    /// </summary>
    internal static class BlackList
    {
        public static ushort[] Members = { };

        public static bool IsBlackListed(this ushort serialNumber) => Members.Any(sn => sn == serialNumber);
    }
}
