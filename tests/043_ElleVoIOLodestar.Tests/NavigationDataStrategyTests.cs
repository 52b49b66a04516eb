using System;
using ElleVo.IO.Lodestar.Models;
using Xunit;

namespace ElleVo.IO.Lodestar.Tests
{
    public class NavigationDataStrategyTests
    {
        private static byte[] Frame()
        {
            // The 46-byte navigation record: uint48 unit time, then little-endian fields.
            var b = new byte[46];
            void Put(int offset, byte[] value) => Array.Copy(value, 0, b, offset, value.Length);
            Put(6, BitConverter.GetBytes(1 << 30));             // latitude 45 deg
            Put(10, BitConverter.GetBytes(-(1 << 29)));           // longitude -45 deg
            Put(14, BitConverter.GetBytes(12345));                     // depth 12.345 m
            Put(18, BitConverter.GetBytes((ushort)250));               // altitude 2.5 m
            Put(20, BitConverter.GetBytes((short)(1 << 11)));          // roll 11.25 deg
            Put(22, BitConverter.GetBytes((short)-(1 << 10)));         // pitch -5.625 deg
            Put(24, BitConverter.GetBytes((ushort)(1 << 15)));         // heading 180 deg
            Put(26, BitConverter.GetBytes((short)1500));               // vx 1.5 m/s
            Put(44, BitConverter.GetBytes((ushort)NavigationData.Modes.DataValid));
            return b;
        }

        [Fact]
        public void NavigationRecordGivesPositionAttitudeAndDepth()
        {
            // The strategy's own publishing converts the position through Geodesy.Instance (the
            // geodetic database, not set up in tests), so the record it builds is read directly.
            var frame = Frame();
            var nav = new NavigationData(TimeSpan.FromSeconds(5), frame, 0, frame.Length);

            Assert.Equal(45.0, nav.Lat.DecimalDegrees, 9);
            Assert.Equal(-45.0, nav.Lon.DecimalDegrees, 9);
            Assert.Equal(11.25, nav.Roll.DecimalDegrees, 9);
            Assert.Equal(-5.625, nav.Pitch.DecimalDegrees, 9);
            Assert.Equal(180.0, nav.Heading.DecimalDegrees, 9);
            Assert.Equal(1.5, nav.Vx.MetresPerSecond, 9);
            Assert.Equal(2.5, nav.Altitude.Metres, 9);
            Assert.Equal(12.345, Math.Abs(nav.Depth.Metres), 9);
            Assert.Equal(NavigationData.Modes.DataValid, nav.Mode);
            Assert.Equal(180.0, nav.HeadingObservation.Heading.DecimalDegrees, 9);
        }

        [Fact]
        public void DvlBeamRejectionReasonsAreToldApart()
        {
            // The 44-byte status with only bit 20 (SNR, beam 1) of the beam rejection word set.
            var b = new byte[44];
            Array.Copy(BitConverter.GetBytes(1u << 20), 0, b, 40, 4);
            var status = new DvlObservationStatus(TimeSpan.Zero, b, 0, b.Length);

            Assert.True(status.BeamRejectionStatus.HasFlag(DvlObservationStatus.BeamRejectionStatusFlags.Snr1));
            Assert.False(status.BeamRejectionStatus.HasFlag(DvlObservationStatus.BeamRejectionStatusFlags.Sig1));
        }

        [Fact]
        public void ShortRecordIsRefused()
        {
            var strategy = new NavigationDataStrategy();
            Assert.Throws<FormatException>(() => strategy.Decode(TimeSpan.Zero, new byte[44], 0, 44));
            strategy.Dispose();
        }
    }
}
