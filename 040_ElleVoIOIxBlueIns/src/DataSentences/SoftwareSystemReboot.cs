using System;
using System.Threading.Tasks;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// Software System Reboot
    /// </summary>
    public class SoftwareSystemReboot: ConfigSentence {
        public const string Header = "RESET_";
        public SoftwareSystemReboot(TimeSpan systemTime): base(systemTime) {
        }

        /// <summary>
        /// Build  string
        /// </summary>
        public static string QueryMessage() {
            // Fixed literal with a precomputed checksum. No reply is awaited because the unit
            // restarts.
            return "$PIXSE,CONFIG,RESET_*57\r\n"; //Example from Ins Doc 
        }

        /// <summary>
        /// Latching
        /// </summary>
        public static async Task SendCommandAsync(IIxBlueRequester requester) {
            await requester.SendConfigMessageNoReplyAsync(QueryMessage());
        }

    }
}
