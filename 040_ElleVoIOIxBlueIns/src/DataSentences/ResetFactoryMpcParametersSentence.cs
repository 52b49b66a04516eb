/*
 * Sends the RSTMPC configuration command as a fixed string that already holds its checksum and
 * line ending; SendCommandAsync hands it to the requester without waiting for any reply.
 */
using System;
using System.Threading.Tasks;

namespace ElleVo.IO.IxBlueIns.DataSentences
{

    public class ResetFactoryMpcParametersSentence : ConfigSentence
    {

        public ResetFactoryMpcParametersSentence(TimeSpan systemTime)
            : base(systemTime) {

        }

        public static string QueryMessage() {
            return "$PIXSE,CONFIG,RSTMPC*56\r\n"; //Example from Ins Doc 
        }

        public static async Task SendCommandAsync(IIxBlueRequester requester) {
            await requester.SendConfigMessageNoReplyAsync(QueryMessage());
        }

    }
}
