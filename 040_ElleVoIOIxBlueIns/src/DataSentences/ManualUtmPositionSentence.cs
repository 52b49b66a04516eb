/*
 * Carries the UTMWGS header and builds its query through ConfigSentence.QueryMessage, giving
 * "$PIXSE,CONFIG,UTMWGS,,*" plus checksum and CR LF.
 */
using System;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class ManualUtmPositionSentence: ConfigSentence {
        public const string Header = "UTMWGS";

        public ManualUtmPositionSentence(TimeSpan systemTime): base(systemTime) {
        }
        public static string QueryMessage() {
            return QueryMessage(Header);
        }
    }
}
