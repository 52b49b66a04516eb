using System;
using System.Linq;
using ElleVo.Common.Helpers;
using ElleVo.IO.TrdiPd0;
using ElleVo.IO.TrdiPd0.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.TrdiPd0.Tests
{
    public class Pd0DecodeStrategyTests
    {
        // A PD0 ensemble with two data types: header (7F 7F, byte count, spare, 2 data types,
        // offsets 10 and 69), a 59-byte fixed leader (ID 00 00) and a 60-byte variable leader
        // (ID 80 00), then the 2-byte checksum. All fields little-endian.
        private static byte[] Ensemble()
        {
            var b = new byte[131];
            b[0] = 0x7F; b[1] = 0x7F;
            b[2] = 129; b[3] = 0;          // bytes in ensemble, without the checksum
            b[5] = 2;                       // number of data types
            b[6] = 10; b[7] = 0;            // offset of the fixed leader
            b[8] = 69; b[9] = 0;            // offset of the variable leader

            // Fixed leader at 10: 20 bins (byte 9), EX11111 (byte 25): bits 3-4 = 11, earth.
            b[10 + 8] = 4;
            b[10 + 9] = 20;
            b[10 + 25] = 0x1F;

            // Variable leader at 69.
            int v = 69;
            b[v] = 0x80; b[v + 1] = 0x00;
            b[v + 14] = 0xDC; b[v + 15] = 0x05;   // speed of sound 1500 m/s
            b[v + 16] = 0x7B; b[v + 17] = 0x00;   // depth 123 dm = 12.3 m
            b[v + 18] = 0x78; b[v + 19] = 0x69;   // heading 27000 = 270.00 deg
            b[v + 20] = 0x6A; b[v + 21] = 0xFF;   // pitch -150 = -1.50 deg
            b[v + 22] = 0xFA; b[v + 23] = 0x00;   // roll 250 = 2.50 deg
            b[v + 26] = 0xF5; b[v + 27] = 0x05;   // temperature 1525 = 15.25 degC
            return b;
        }

        private static TrdiPd0DataSentence Decode(byte[] data)
        {
            var strategy = new Pd0DecodeStrategy(new UniqueCategory("Test"));
            TrdiPd0DataSentence sentence = null;
            strategy.DataSource.NewDataSentence += (s, e) => sentence = e.DataSentence as TrdiPd0DataSentence;
            Assert.True(strategy.Decode(TimeSpan.FromSeconds(7), data));
            strategy.Dispose();
            return sentence;
        }

        [Fact]
        public void EnsembleGivesLeaderValues()
        {
            var sentence = Decode(Ensemble());

            Assert.Equal(20, sentence.FixLeaderSentence.NBins);
            Assert.Equal(CoordinateSystemType.Earth, sentence.FixLeaderSentence.CoordSystemParms);

            var obs = sentence.VarLeaderSentence.ToObservations();
            Assert.Equal(270.0, obs.OfType<HeadingObservation>().Single().Heading.DecimalDegrees, 9);
            var pitchRoll = obs.OfType<PitchRollObservation>().Single();
            Assert.Equal(-1.5, pitchRoll.Pitch.DecimalDegrees, 9);
            Assert.Equal(2.5, pitchRoll.Roll.DecimalDegrees, 9);
            Assert.Equal(-12.3, obs.OfType<ElevationObservation>().Single().Elevation.Metres, 9);
            Assert.Equal(15.25, obs.OfType<TemperatureObservation>().Single().Temperature.Celcius, 9);
        }

        [Fact]
        public void TruncatedEnsembleGivesNoLeaders()
        {
            // The offset table points past the end of a cut-off ensemble: nothing is decoded.
            var cut = Ensemble().Take(40).ToArray();

            var sentence = Decode(cut);

            Assert.Null(sentence.FixLeaderSentence);
            Assert.Null(sentence.VarLeaderSentence);
        }

        [Fact]
        public void LeaderFieldsUseTheirScaling()
        {
            var data = Ensemble();
            data[10 + 34] = 150;                  // transmit pulse length 150 cm
            data[69 + 32] = 5; data[69 + 33] = 12; // pitch and roll std dev, tenths of a degree

            var sentence = Decode(data);

            Assert.Equal(1.5, sentence.FixLeaderSentence.TransmitLength.Metres, 9);
            Assert.Equal(0.5, sentence.VarLeaderSentence.PitchStddev.DecimalDegrees, 9);
            Assert.Equal(1.2, sentence.VarLeaderSentence.RollStddev.DecimalDegrees, 9);
        }

        [Fact]
        public void VelocityWithoutVariableLeaderGivesNoProfileSection()
        {
            var data = Ensemble();
            data[10 + 9] = 1;                     // one bin
            data[69] = 0x00; data[70] = 0x01;     // second record is velocity, not variable leader

            var sentence = Decode(data);

            Assert.NotNull(sentence.VelocityDataSentence);
            Assert.Null(sentence.AdcpProfileSection);
        }

        [Fact]
        public void BottomTrackReferenceLayerVelocityIsSignedMillimetres()
        {
            var record = new byte[81];
            record[50] = 0xF6; record[51] = 0xFF; // -10 mm/s

            var bottomTrack = new BottomTrackDataSentence(TimeSpan.Zero, record, record.Length, CoordinateSystemType.Earth);

            Assert.Equal(-0.01, bottomTrack.Beam1RefLayerVel.MetresPerSecond, 9);
        }
    }
}
