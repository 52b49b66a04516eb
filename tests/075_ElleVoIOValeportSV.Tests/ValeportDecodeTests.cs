/*
 * Feeds ASCII lines to the Valeport decode strategies and checks the observations they publish.
 * The sound-velocity strategy raises a NewDataSentence event whose sentence converts to a single
 * speed observation. The Model803 strategy publishes through child data sources, so the Model803
 * helper subscribes to them before any decode and hands back closures that read the latest
 * captured observation. Short or garbled Model803 lines surface as exceptions instead of published
 * values.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.IO.ValeportSV.Model803.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.ValeportSV.Tests
{
    public class ValeportDecodeTests
    {
        [Fact]
        public void SoundVelocityLineGivesSpeed()
        {
            var strategy = new ValeportSVDataSentenceStrategy(new UniqueCategory("Test"));
            DataSentence sentence = null;
            strategy.DataSource.NewDataSentence += (s, e) => sentence = e.DataSentence;

            // Decode returns true for an accepted line; the leading space and the CRLF wrap the
            // 1500.125 value.
            Assert.True(strategy.Decode(TimeSpan.FromSeconds(2), Encoding.ASCII.GetBytes(" 1500.125\r\n")));

            var speed = (SpeedObservation)sentence.ToObservations().Single();
            Assert.Equal(1500.125, speed.Speed.MetresPerSecond, 9);
        }

        private static Model803DecodeStrategy Model803(out Func<LinearVelocityObservation> velocity, out Func<SpeedObservation> speedX)
        {
            var strategy = new Model803DecodeStrategy(new UniqueCategory("Test"));
            // With Knots configured, both values on a line are read as knots, so the later asserts
            // convert at 1852 m per 3600 s.
            strategy.UpdateConfig(new Model803Config { DataFormat = SpeedUnit.Knots });
            LinearVelocityObservation v = null;
            SpeedObservation x = null;
            strategy.DataSource.Children.OfType<DataSource<LinearVelocityObservation>>().Single().NewObservation += (s, e) => v = e.Observation;
            // The velocity source is matched with Single, so exactly one must exist, while the
            // speed source is simply the first one the strategy lists.
            strategy.DataSource.Children.OfType<DataSource<SpeedObservation>>().First().NewObservation += (s, e) => x = e.Observation;
            velocity = () => v;
            // The closures read v and x when called, so they return whatever the last decode
            // published, or null before any.
            speedX = () => x;
            return strategy;
        }

        [Fact]
        public void Model803LineGivesSpeedsInConfiguredUnit()
        {
            var strategy = Model803(out var velocity, out var speedX);
            var line = Encoding.ASCII.GetBytes("0.500\t-0.250\r\n");

            strategy.Decode(TimeSpan.FromSeconds(1), line, 0, line.Length);

            Assert.Equal(0.5, speedX().Speed.Knots, 9);
            // Sonar frame: x forward, y starboard, so right is y and forward is x.
            Assert.Equal(-0.25 * 1852 / 3600, velocity().XVelocity.MetresPerSecond, 9);
            // YVelocity takes the first value: 0.5 kn × 1852 / 3600 ≈ 0.2572 m/s. XVelocity took
            // the second: −0.25 kn ≈ −0.1286 m/s.
            Assert.Equal(0.5 * 1852 / 3600, velocity().YVelocity.MetresPerSecond, 9);
        }

        [Fact]
        public void Model803DotDecimalsParseUnderCommaCulture()
        {
            var saved = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The sentence is built from already split fields without Decode, so only number
                // parsing under de-DE is exercised.
                var sentence = new Model803DataSentence(TimeSpan.Zero, new[] { "0.500", "-0.250" });

                Assert.Equal(0.5, sentence.SpeedX, 9);
                Assert.Equal(-0.25, sentence.SpeedY, 9);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void Model803ShortOrGarbledLineThrows()
        {
            var strategy = Model803(out var velocity, out _);
            var shortLine = Encoding.ASCII.GetBytes("0.500\r\n");
            // "0.5x0" is not a number and fails with FormatException, while the single-field line
            // fails earlier with ArgumentException.
            var garbled = Encoding.ASCII.GetBytes("0.5x0\t1.0\r\n");

            Assert.Throws<ArgumentException>(() => strategy.Decode(TimeSpan.Zero, shortLine, 0, shortLine.Length));
            Assert.Throws<FormatException>(() => strategy.Decode(TimeSpan.Zero, garbled, 0, garbled.Length));
            // Neither failing line publishes a velocity, so the captured value stays null.
            Assert.Null(velocity());
        }
    }
}
