/*
 * Sends the fixed SAVE__ configuration command, checksum included, without waiting for a reply,
 * and recognises that header.
 */
using System;
using System.Threading.Tasks;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class SaveToEeProm : ConfigSentence
    {
        public SaveToEeProm(TimeSpan systemTime) : base(systemTime) {
        }

        public static string QueryMessage() {
            return "$PIXSE,CONFIG,SAVE__*5C\r\n"; //Example from Ins Doc 
        }

        public static async Task SendCommandAsync(IIxBlueRequester requester) {
            await requester.SendConfigMessageNoReplyAsync(QueryMessage());
        }

        /// <summary>
        /// Uses the string == operator, so a null text gives false instead of throwing as
        /// ConfigSentence.ThisIsMe would.
        /// </summary>
        public static bool ThisIsMe(string text)
        {
            return text == "SAVE__";
        }
    }
}
