using System;
using System.Threading.Tasks;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    /// <summary>
    /// Communication Mode (wake up) Sentence.
    /// 
    /// This class provides a method to build the command message and
    /// to send it.
    /// </summary>
    public class CommunicationModeSentence : ConfigSentence
    {
 
        public CommunicationModeSentence(TimeSpan systemTime)
                : base(systemTime) {
          
        }

        /// <summary>
        /// Build Query string
        /// </summary>
        public static string QueryMessage() {
            // Fixed literal with a precomputed checksum; if the text changes, the checksum after
            // '*' must be recomputed.
            return "$PIXSE,CONFIG,WAKEUP*40\r\n"; //Example from Ins Doc 
        }

        /// <summary>
        /// Latching
        /// </summary>
        public static async Task SendCommandAsync(IIxBlueRequester requester) {
            await requester.SendConfigMessageNoReplyAsync(QueryMessage());
        }
    }
}
