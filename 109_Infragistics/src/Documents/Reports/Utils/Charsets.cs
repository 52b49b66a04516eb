/*
 * Byte values that identify Windows GDI character sets in font records; Default is zero and the
 * others are fixed charset identifiers.
 */
namespace Infragistics.Documents.Reports.Utils
{
	internal static class Charsets
	{
        public const byte Default               = 0;
        public const byte EasternPC437          = 254;
        public const byte Greek                 = 161;
        public const byte Turkish               = 162;
        public const byte Hebrew                = 177;
        public const byte Arabic                = 178;
        public const byte Baltic                = 186;
        public const byte Russian               = 204;
        public const byte EasternEuropean       = 238;
    }
}
