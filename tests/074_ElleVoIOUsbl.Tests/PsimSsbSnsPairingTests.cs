/*
 * Checks that PsimSsbDecodeStrategy, once given a PSIMSNS sentence, gives its time value as
 * latency to every PSIMSSB sentence of the same ping. The ping is sent in two position formats,
 * and both must take the same latency.
 */
using System;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.IO.Usbl.DataSentences;
using ElleVo.IO.Usbl.Models;
using Xunit;

namespace ElleVo.IO.Usbl.Tests
{
    public class PsimSsbSnsPairingTests
    {
        private static PsimSsbDataSentence Ssb(string line) =>
            PsimSsbDataSentence.Create(TimeSpan.FromSeconds(10), line.Split(','), Encoding.ASCII.GetBytes(line), TimeSpan.Zero);

        [Fact]
        public void EverySsbOfOnePingTakesTheSnsTimeAge()
        {
            var strategy = new PsimSsbDecodeStrategy(new UniqueCategory("Test"), null);
            // SNS pairing and the message-time option are set before any sentence is added.
            strategy.SetSNS(true);
            strategy.MessageTimeDataOption = UsblDecodeStrategy.MessageTimeDataOptions.UseMessageTimeData;
            // This sentence carries the same time and beacon B01 as the SSB lines, and 2.5 is the
            // value the latency is expected to equal.
            strategy.AddSns(new PsimSnsDataSentence(TimeSpan.FromSeconds(10),
                "$PSIMSNS,060100.013,B01,1,1,0.5,0.2,0.1,45.0,1,,2.5,,M".Split(',')));

            // One ping, sent in two position formats.
            var cartesian = Ssb("$PSIMSSB,060100.013,B01,A,0,C,N,M,12.5,20.0,30.0,0.5,N,");
            var polar = Ssb("$PSIMSSB,060100.013,B01,A,0,P,N,M,25.0,0.5,30.0,0.5,N,");
            strategy.AddSsb(cartesian);
            strategy.AddSsb(polar);

            // The polar sentence also gets 2.5 s, so the SNS is still matched after it has paired
            // with the cartesian one.
            Assert.Equal(TimeSpan.FromSeconds(2.5), cartesian.Latency);
            Assert.Equal(TimeSpan.FromSeconds(2.5), polar.Latency);
        }
    }
}
