using System;
using System.Linq;
using ElleVo.Common.Helpers;
using ElleVo.IO.Trdi.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Trdi.Tests
{
    public class Pd3DecodeStrategyTests
    {
        // A 57-byte PD3 record as the decoder reads it: fields little-endian at fixed 1-based
        // positions. Data-to-follow 0x12 = vertical bottom velocity (bit 1) and averaged range
        // (bit 4); other-data 0x12 = heading (bit 1) and temperature (bit 4).
        // X bottom velocity -1000 mm/s (18 FC), Y 500 mm/s (F4 01), Z 20 mm/s (14 00),
        // averaged range 1234 cm (D2 04), heading 9000 = 90.00 deg (28 23),
        // temperature 1250 = 12.50 degC (E2 04).
        private static byte[] Record(byte xLow = 0x18, byte xHigh = 0xFC)
        {
            var b = new byte[57];
            b[0] = 0x7D;            // position 1: DVL id
            b[1] = 0x12;            // 2: data to follow
            b[2] = xLow; b[3] = xHigh;   // 3-4: X bottom velocity
            b[4] = 0xF4; b[5] = 0x01;    // 5-6: Y
            b[6] = 0x14; b[7] = 0x00;    // 7-8: Z
            b[22] = 0xD2; b[23] = 0x04;  // 23-24: averaged range
            b[40] = 0x12;           // 41: other data
            b[45] = 0x28; b[46] = 0x23;  // 46-47: heading
            b[51] = 0xE2; b[52] = 0x04;  // 52-53: temperature
            return b;
        }

        private static TrdiPd3 Decode(byte[] record)
        {
            var strategy = new Pd3DecodeStrategy(new UniqueCategory("Test"));
            TrdiPd3 sentence = null;
            strategy.DataSource.NewDataSentence += (s, e) => sentence = e.DataSentence as TrdiPd3;
            Assert.True(strategy.Decode(TimeSpan.FromSeconds(5), record, 0, record.Length));
            strategy.Dispose();
            return sentence;
        }

        [Fact]
        public void Pd3RecordGivesVelocityRangeHeadingAndTemperature()
        {
            var obs = Decode(Record()).ToObservations();

            var horizontal = obs.OfType<VelocityHorizontalObservation>().Single();
            Assert.Equal(-1.0, horizontal.VelocityX.MetresPerSecond, 9);
            Assert.Equal(0.5, horizontal.VelocityY.MetresPerSecond, 9);
            Assert.Equal(0.02, obs.OfType<VelocityVerticalObservation>().Single().VelocityZ.MetresPerSecond, 9);
            Assert.Equal(12.34, obs.OfType<DistanceObservation>().Single().Distance.Metres, 9);
            Assert.Equal(90.0, obs.OfType<HeadingObservation>().Single().Heading.DecimalDegrees, 9);
            Assert.Equal(12.5, obs.OfType<TemperatureObservation>().Single().Temperature.Celcius, 9);
            // Pitch/roll flag bits are clear, so no attitude is reported.
            Assert.Empty(obs.OfType<PitchRollObservation>());
        }

        [Fact]
        public void HeadingAbove327DegreesStaysPositive()
        {
            // Heading is unsigned hundredths: 35000 (B8 88) is 350.00 deg.
            var record = Record();
            record[45] = 0xB8; record[46] = 0x88;

            Assert.Equal(350.0, Decode(record).Heading.DecimalDegrees, 9);
        }

        [Fact]
        public void MissingBottomVelocityMarkerGivesNoHorizontalVelocity()
        {
            // 0x8000 (-32768) is the "no data" marker for a velocity field.
            var obs = Decode(Record(0x00, 0x80)).ToObservations();

            Assert.Empty(obs.OfType<VelocityHorizontalObservation>());
            Assert.Single(obs.OfType<VelocityVerticalObservation>());
        }

        [Fact]
        public void ShipReferencedRecordGivesShipFrameVelocity()
        {
            // Data-to-follow bit 0 is clear in Record(), which marks ship-referenced velocities.
            var sentence = Decode(Record());

            Assert.True(sentence.IsShipReference);
            Assert.Equal(ReferenceFrame.Body, sentence.ToObservations().OfType<VelocityHorizontalObservation>().Single().ReferenceFrame);
        }
    }
}
