/*
 * Covers the Lodestar DLE-framed multiplex transport and several configuration models. A frame
 * runs from DLE STX to DLE ETX, and the transport finds it in pushed chunks while honouring each
 * chunk's offset. A stuffed DLE DLE pair stands for one data DLE. The other tests round-trip the
 * system config through XML and its copy constructor, check a one-fragment settings builder and an
 * aiding section default, and format an XPOS position under a comma culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.IO.Lodestar.Models;
using ElleVo.IODevice.IO;
using Xunit;

namespace ElleVo.IO.Lodestar.Tests
{
    public class MultiplexAndSystemConfigTests
    {
        private const byte DLE = 0x10, STX = 0x02, ETX = 0x03;

        private sealed class ChunkSource : StreamResource
        {
            public override string DisplayName => "test";
            /// <summary>
            /// Raises the received event for the bytes from offset to the end of the array.
            /// </summary>
            public void Push(byte[] data, int offset) => OnDataReceived(new RawDataReceivedEventArgs(TimeSpan.Zero, data, offset, data.Length - offset));
            public override void Write(byte[] buffer, int offset, int count) { }
            public override void Dispose() { }
        }

        [Fact]
        public void Multiplex_FrameInAChunkWithOffsetAfterNoiseIsDeliveredWhole()
        {
            var source = new ChunkSource();
            var transport = new MultiplexDataTransport(source);
            var frames = new List<byte[]>();
            transport.DataReceived += (s, e) => frames.Add(e.Data);
            transport.BeginReceive();

            // Two bytes before the chunk's offset, then noise, then one frame.
            source.Push(new byte[] { 0xFF, 0xFF, 0x41, 0x42, DLE, STX, 0x01, 0x02, 0x03, DLE, ETX }, 2);

            // Offset 2 hides the two 0xFF bytes, and 0x41 0x42 before DLE STX is noise. Exactly
            // one frame is delivered, framing bytes included.
            Assert.Single(frames);
            Assert.Equal(new byte[] { DLE, STX, 0x01, 0x02, 0x03, DLE, ETX }, frames[0]);
        }

        [Fact]
        public void Multiplex_TwoDataDlesSurviveUnstuffing()
        {
            // Each DLE DLE pair collapses to one DLE, while DLE STX, DLE ETX and the trailing 0x00
            // stay. Ten bytes become eight.
            var stuffed = new byte[] { DLE, STX, DLE, DLE, DLE, DLE, 0x05, DLE, ETX, 0x00 };
            Assert.Equal(new byte[] { DLE, STX, DLE, DLE, 0x05, DLE, ETX, 0x00 },
                MultiplexDataTransport.RemoveNullStuffingBytes(stuffed, 0, stuffed.Length));
        }

        [Fact]
        public void SystemConfig_SavedUseMessageTimeAndVelocityLevelSurviveLoadAndCopy()
        {
            var saved = new LodestarSystemConfig { UseMessageTime = false, VelocityWarningLevel = new Speed(2.5) };
            var loaded = new LodestarSystemConfig();
            loaded.FromXElement(saved.ToXElement("SystemConfig"));
            // The copy is compared with Equals against the loaded object, so the values must
            // survive both the XML round trip and the copy constructor.
            var copy = new LodestarSystemConfig(loaded);

            Assert.False(loaded.UseMessageTime);
            Assert.True(copy.Equals(loaded));
        }

        [Fact]
        public void SingleFragmentSettingsAreComplete()
        {
            Assert.True(new SettingsBuilder(1, "SYS").IsComplete);
        }

        [Fact]
        public void GpsAidingConfigWithoutSectionElementStaysGps()
        {
            var config = new PositionAidingConfig(PositionAidingSection.GPS);
            config.FromXElement(new XElement("Config", new XElement("IsEnabled", false)));
            Assert.Equal(PositionAidingSection.GPS, config.PositionAidingSection);
        }

        [Fact]
        public void XposPositionUsesDotDecimalsUnderACommaCulture()
        {
            var format = typeof(NavPositionAidingFactory).GetMethod("FormatXpos", BindingFlags.NonPublic | BindingFlags.Static);
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var text = (string)format.Invoke(null, new object[] { new DateTime(2020, 1, 1, 12, 0, 0), new Geographic2D(45.5, -3.25),
                    Length.FromMetres(1), Length.FromMetres(1), Angle.Zero, Length.FromMetres(2), Length.Invalid });
                // 45.5 N becomes 45 degrees 30.000 minutes, and -3.25 becomes 003 degrees 15.000
                // minutes W. 12:00:00 is written as 120000.000. All of these use dots despite
                // de-DE.
                Assert.StartsWith("$XPOS,120000.000,4530.000000,N,00315.000000,W,1.000,", text);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
