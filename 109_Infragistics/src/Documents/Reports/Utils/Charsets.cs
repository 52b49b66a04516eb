namespace Infragistics.Documents.Reports.Utils
{
	/// <summary>
	/// Font character-set codes, stored as single bytes in the font records.
	/// </summary>
	internal static class Charsets
	{
        /// <summary>
        /// Zero selects the default character set.
        /// </summary>
        public const byte Default               = 0;
        public const byte EasternPC437          = (byte)254;
        public const byte Greek                 = (byte)161;
        public const byte Turkish               = (byte)162;
        public const byte Hebrew                = (byte)177;
        public const byte Arabic                = (byte)178;
        public const byte Baltic                = (byte)186;
        public const byte Russian               = (byte)204;
        public const byte EasternEuropean       = (byte)238;
    }
}
