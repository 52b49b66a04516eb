/*
 * Checks that G6 transceiver status replies become status objects, that those objects survive a
 * save to XML and a reload, and that a refused reply throws. Each test parses its reply with
 * G6TransceiverResponseFactory.Create. Where a test saves, it reads the XML back through the
 * status type's static Create method.
 */
using System;
using System.Xml.Linq;
using ElleVo.Acoustics.IO.G6Transceiver;
using ElleVo.Acoustics.Models;
using Xunit;

namespace ElleVo.Acoustics.Tests
{
    // Beacons themselves (Beacon's graphic config holds a WPF Color) do not load under Mono, so the
    // beacon's configuration is tested through the status objects that Compatt6 saves with it.
    public class BeaconConfigTests
    {
        [Fact]
        public void ConfigurationStatusReplyIsSavedAndReadBack()
        {
            // The assertions below tie NPL, SPL, TPL, LG and THR to their numbers, and RXW and TAT
            // to milliseconds: RXW1600 becomes 1600 ms.
            var reply = "CS:1201,NPL187,SPL166,TPL170,LG14,THR3,BLK100,RXW1600,TXW20,TAT320,CI5,HPI1,ACT14";
            // The cast throws InvalidCastException if the factory returns another response type
            // for this reply.
            var response = (ConfigurationStatusResponse)G6TransceiverResponseFactory.Create(reply, TimeSpan.Zero);
            var status = response.ConfigurationStatus;

            Assert.Equal("1201", response.Address);
            Assert.Equal((187, 166, 170, 14, 3), (status.NavigationPowerLevel, status.TelemetryStartPowerLevel, status.TelemetryDataPowerLevel, status.LinearGain, status.DetectionThreshold));
            Assert.Equal(TimeSpan.FromMilliseconds(1600), status.ReceiverWait);
            Assert.Equal(TimeSpan.FromMilliseconds(320), status.TurnAroundTime);
            Assert.Equal((CIS.CIS1605, true, ActivityTime.Permanent), (status.CISChannel, status.EnableHPR400Ranging, status.ActivityTime));

            // Wrapping the status in a Beacon element and parsing the saved text again makes the
            // reload read real XML text, not the same XElement objects.
            var saved = new XElement("Beacon", status.ToXElement("ConfigurationStatus"));
            var loaded = ConfigurationStatus6G.Create(XElement.Parse(saved.ToString()).Element("ConfigurationStatus"));

            // The last check shows that an element with no children reloads as null, not as a
            // default status.
            Assert.True(status.Equals(loaded));
            Assert.Null(ConfigurationStatus6G.Create(new XElement("ConfigurationStatus")));
        }

        [Fact]
        public void FixedStatusReplyIsSavedAndReadBack()
        {
            // The PR field gives the pressure maximum, 30000 decibars, and the type DQZ. The reply
            // has a T field and no gyro field, and the reload is expected to keep a temperature
            // sensor and no gyro.
            var reply = "FS:1201,U00A1B2,FV1.10,PV2.0,T-5;40;AC0.10,PR30000;DQZ;AC0.010";
            var status = ((FixedStatusResponse)G6TransceiverResponseFactory.Create(reply, TimeSpan.Zero)).FixedStatus;

            var loaded = FixedStatus.Create(XElement.Parse(status.ToXElement("FixedStatus").ToString()));

            Assert.Equal(("00A1B2", "1.10", "2.0"), (loaded.UID, loaded.FirmwareVersion, loaded.ProtocolVersion));
            // A precision of 6 compares the two values rounded to six decimal places, so a tiny
            // conversion error in Decibars still passes.
            Assert.Equal(30000, loaded.PressureSensor.Max.Decibars, 6);
            Assert.Equal("DQZ", loaded.PressureSensor.Type);
            Assert.NotNull(loaded.TemperatureSensor);
            Assert.Null(loaded.Gyro);
        }

        [Fact]
        public void ReplyRefusedByTheFunctionalityLevelThrows()
        {
            // The test expects NotSupportedException for the FL2 reply and null, not an exception,
            // for the XX reply.
            Assert.Throws<NotSupportedException>(() => G6TransceiverResponseFactory.Create("FS:FL2", TimeSpan.Zero));
            Assert.Null(G6TransceiverResponseFactory.Create("XX:1201,OK", TimeSpan.Zero));
        }
    }
}
