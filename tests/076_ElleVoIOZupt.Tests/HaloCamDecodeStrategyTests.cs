/*
 * Builds checksummed PZUPT Halo sentences and checks how the HaloCam strategy routes them. The
 * Strategy helper subscribes to the depth and pitch/roll sources under the child named Accepted
 * and to the integer target-count source under Raw. It returns getters for the last observation
 * each source received. A sentence with enough targets reaches both groups, and one with too few
 * reaches Raw only. A bad checksum or a truncated sentence throws, and nothing is published.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using ElleVo.Common.Helpers;
using ElleVo.IO.Zupt.HaloCam.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Zupt.Tests
{
    public class HaloCamDecodeStrategyTests
    {
        private static string WithChecksum(string body)
        {
            // The checksum XORs every character between $ and *, starting from 0, and is printed
            // as two uppercase hex digits in the NMEA manner.
            var sum = body.Aggregate(0, (c, ch) => c ^ ch);
            return $"${body}*{sum:X2}\r\n";
        }

        private static string Sentence(int targets) => WithChecksum(
            $"PZUPT,Halo,Measuring,12.50,0.800,0.475,1.5,0.1,-2.0,0.2,NaN,NaN,{targets},C1,-0.254,-0.190,0.265,0.0,0.0,90.0");

        private static (HaloCamDecodeStrategy, Func<DistanceObservation>, Func<IntegerObservation>, Func<PitchRollObservation>) Strategy()
        {
            var strategy = new HaloCamDecodeStrategy(new UniqueCategory("Test"));
            DistanceObservation depth = null;
            IntegerObservation rawTargets = null;
            PitchRollObservation pitchRoll = null;
            // Children are matched by name, so Single throws if Accepted or Raw is missing or
            // appears twice.
            var accepted = strategy.DataSource.Children.Single(c => c.Name == "Accepted");
            accepted.Children.OfType<DataSource<DistanceObservation>>().First().NewObservation += (s, e) => depth = e.Observation;
            accepted.Children.OfType<DataSource<PitchRollObservation>>().First().NewObservation += (s, e) => pitchRoll = e.Observation;
            strategy.DataSource.Children.Single(c => c.Name == "Raw").Children.OfType<DataSource<IntegerObservation>>().Single().NewObservation += (s, e) => rawTargets = e.Observation;
            return (strategy, () => depth, () => rawTargets, () => pitchRoll);
        }

        private static void Decode(HaloCamDecodeStrategy strategy, string line)
        {
            var bytes = Encoding.ASCII.GetBytes(line);
            // Every call uses the same 1 s timestamp and decodes the whole byte array.
            strategy.Decode(TimeSpan.FromSeconds(1), bytes, 0, bytes.Length);
        }

        [Fact]
        public void SentenceWithEnoughTargetsIsAccepted()
        {
            var (strategy, depth, targets, pitchRoll) = Strategy();

            Decode(strategy, Sentence(5));

            Assert.Equal(12.5, depth().Distance.Metres, 9);
            Assert.Equal(1.5, pitchRoll().Pitch.DecimalDegrees, 9);
            Assert.Equal(-2.0, pitchRoll().Roll.DecimalDegrees, 9);
            // The raw target count is published alongside the accepted depth and attitude.
            Assert.Equal(5, targets().Value);
        }

        [Fact]
        public void DotDecimalsParseUnderCommaCulture()
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var (strategy, depth, _, pitchRoll) = Strategy();

                Decode(strategy, Sentence(5));

                Assert.Equal(12.5, depth().Distance.Metres, 9);
                Assert.Equal(1.5, pitchRoll().Pitch.DecimalDegrees, 9);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void TooFewTargetsGoToRawOnly()
        {
            var (strategy, depth, targets, _) = Strategy();

            // Two targets are rejected while five are accepted, so the smallest accepted count
            // lies between 3 and 5.
            Decode(strategy, Sentence(2));

            Assert.Null(depth());
            Assert.Equal(2, targets().Value);
        }

        [Fact]
        public void BadChecksumAndShortSentenceAreRefused()
        {
            var (strategy, _, targets, _) = Strategy();

            // Inserting "0" before * changes the body after its checksum was computed, so the sum
            // no longer matches.
            Assert.Throws<ArgumentException>(() => Decode(strategy, Sentence(5).Replace("*", "0*")));
            // This sentence has a correct checksum but only four fields, and it is still refused
            // as too short.
            Assert.Throws<ArgumentException>(() => Decode(strategy, WithChecksum("PZUPT,Halo,Measuring,12.50")));
            // Neither refused line reaches Raw, so even the target count stays unpublished.
            Assert.Null(targets());
        }
    }
}
