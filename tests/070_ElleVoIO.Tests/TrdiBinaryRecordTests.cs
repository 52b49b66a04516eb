/*
 * Builds TRDI binary records byte by byte and checks how their fields are decoded. The records are
 * PD0 variable and fixed leaders, bottom track and velocity, plus PD4 and PD5. The checks cover
 * field scaling, decoding inside a larger buffer, and how each coordinate system maps to the
 * reference frame of the published velocity. StoreChecksum writes the trailing checksum that the
 * PD4 and PD5 records carry.
 */
using System;
using System.Linq;
using ElleVo.Common.Helpers;
using ElleVo.IO.Trdi.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Trdi.Tests
{
    public class TrdiBinaryRecordTests
    {
        // Writes the little-endian 16-bit byte sum of record[start, start+length) after it.
        private static void StoreChecksum(byte[] buffer, int start, int length)
        {
            // The sum is an int, so it cannot overflow for these lengths; only its low 16 bits are
            // stored. For the PD4 record, 0x7D + 0x2D + 0x18 + 0xFC = 446 = 0x01BE, so the stored
            // bytes are BE then 01.
            int sum = 0;
            for (int i = start; i < start + length; i++)
                sum += buffer[i];
            buffer[start + length] = (byte)sum;
            buffer[start + length + 1] = (byte)(sum >> 8);
        }

        [Fact]
        public void VariableLeaderPitchAndRollDeviationsAreTenthsOfADegree()
        {
            var b = new byte[42];
            // Heading deviation is read in whole degrees (2 gives 2), while pitch and roll are
            // tenths (5 gives 0.5, 12 gives 1.2).
            b[31] = 2; b[32] = 5; b[33] = 12;

            var leader = new VarLeaderDataSentence(TimeSpan.Zero, b, b.Length);

            Assert.Equal(2, leader.HeadingStddev.DecimalDegrees, 9);
            Assert.Equal(0.5, leader.PitchStddev.DecimalDegrees, 9);
            Assert.Equal(1.2, leader.RollStddev.DecimalDegrees, 9);
        }

        [Fact]
        public void Pd4WithTrailingByteKeepsItsChecksum()
        {
            // A 47-byte PD4 ensemble (checksum in bytes 45-46) followed by one more byte.
            var b = new byte[48];
            // 0x2D is 45, the same span of bytes that StoreChecksum sums before writing the
            // checksum at 45-46.
            b[0] = 0x7D; b[2] = 0x2D;
            b[5] = 0x18; b[6] = 0xFC;   // X bottom velocity -1000 mm/s
            StoreChecksum(b, 0, 45);
            // The extra byte lies past the 47-byte ensemble, but the whole 48-byte buffer is
            // passed. The decoded velocity shows the trailing byte does not stop decoding.
            b[47] = 0x55;

            var pd4 = new TrdiPd4(TimeSpan.Zero, b, 0, b.Length);

            Assert.Equal(-1.0, pd4.XBottomVelocity.MetresPerSecond, 9);
        }

        [Fact]
        public void Pd5AtOffsetGivesPingTimeAndPassesChecksum()
        {
            // An 88-byte PD5 message placed one byte into the buffer; ping time 12:34:56.78.
            const int at = 1;
            var b = new byte[at + 88];
            b[at] = 0x7D; b[at + 1] = 0x01; b[at + 2] = 0x56;
            b[at + 35] = 12; b[at + 36] = 34; b[at + 37] = 56; b[at + 38] = 78;
            // The checksum covers the 86 bytes from the offset and fills the message's last two
            // bytes, at + 86 and at + 87.
            StoreChecksum(b, at, 86);
            // The byte before the message is outside the window, so the record decodes correctly
            // only if the decoder counts from the given offset.
            b[0] = 0x99;

            var pd5 = new TrdiPd5(TimeSpan.Zero, b, at, 88);

            // Hours and minutes come from the bytes at at + 35 and at + 36.
            Assert.Equal(12, pd5.PingTimeHr);
            Assert.Equal(34, pd5.PingTimeMin);
        }

        [Fact]
        public void Pd0ScaledFields()
        {
            // Bottom track reference-layer velocity is signed mm/s: 0xFF38 is -200 mm/s.
            var bt = new byte[81];
            bt[50] = 0x38; bt[51] = 0xFF;
            var bottom = new BottomTrackDataSentence(TimeSpan.Zero, bt, bt.Length, CoordinateSystemType.Beam);
            Assert.Equal(-0.2, bottom.Beam1RefLayerVel.MetresPerSecond, 9);

            // Fixed leader transmit length is in centimetres: 0x00C8 is 2.00 m.
            var fl = new byte[59];
            fl[34] = 0xC8;
            var leader = new FixLeaderDataSentence(TimeSpan.Zero, fl, fl.Length);
            Assert.Equal(2.0, leader.TransmitLength.Metres, 9);
        }

        [Theory]
        [InlineData(CoordinateSystemType.Instrument, ReferenceFrame.Instrument)]
        [InlineData(CoordinateSystemType.Ship, ReferenceFrame.Body)]
        [InlineData(CoordinateSystemType.Earth, ReferenceFrame.World)]
        public void Pd0BottomTrackVelocityCarriesTheRecordsFrame(CoordinateSystemType coordinates, ReferenceFrame expected)
        {
            // Beam correlations and amplitudes above the record's zero minimums make it valid.
            var bt = new byte[81];
            for (int i = 32; i < 40; i++) bt[i] = 100;
            // Little-endian 0x03E8 is 1000 mm/s, which is expected to come out as 1.0 m/s in
            // VelocityX.
            bt[24] = 0xE8; bt[25] = 0x03;   // 1000 mm/s
            var strategy = new BottomTrackDecodeStrategy(new UniqueCategory("Test"));
            VelocityHorizontalObservation velocity = null;
            // The handler keeps the last velocity published; if none is published, velocity stays
            // null and the assertions below fail.
            strategy.VelocityDataSource.NewObservation += (s, e) => velocity = e.Observation;

            // The observation is read right after this call, so the strategy is expected to
            // publish during it.
            strategy.NewBottomTrackDataSentence(new BottomTrackDataSentence(TimeSpan.Zero, bt, bt.Length, coordinates));
            strategy.Dispose();

            // Instrument maps to Instrument, Ship to Body and Earth to World, per the InlineData
            // rows.
            Assert.Equal(expected, velocity.ReferenceFrame);
            Assert.Equal(1.0, velocity.VelocityX.MetresPerSecond, 9);
        }

        [Fact]
        public void Pd0VelocityInInstrumentCoordinatesIsInstrumentReferenced()
        {
            // One depth cell of four zero velocities after the 2-byte ID.
            var velocity = new VelocityDataSentence(TimeSpan.Zero, new byte[10], 10, 1, CoordinateSystemType.Instrument);

            var horizontal = velocity.ToObservations().OfType<VelocityHorizontalObservation>().Single();
            Assert.Equal(ReferenceFrame.Instrument, horizontal.ReferenceFrame);
        }
    }
}
