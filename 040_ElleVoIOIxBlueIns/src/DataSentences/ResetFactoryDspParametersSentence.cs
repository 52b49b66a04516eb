/*
 * Sends the RSTDSP configuration command as a fixed string that already holds its checksum and
 * line ending; SendCommandAsync hands it to the requester without waiting for any reply.
 */
using System;
using System.Threading.Tasks;

namespace ElleVo.IO.IxBlueIns.DataSentences
{

    public class ResetFactoryDspParametersSentence : ConfigSentence
    {

        public ResetFactoryDspParametersSentence(TimeSpan systemTime)
            : base(systemTime) {

        }

        public static string QueryMessage() {
            return "$PIXSE,CONFIG,RSTDSP*4F\r\n"; //Example from Ins Doc 
        }

        public static async Task SendCommandAsync(IIxBlueRequester requester) {
            await requester.SendConfigMessageNoReplyAsync(QueryMessage());
        }

    }
}
