using System;
using System.Xml.Linq;
using ElleVo.IO.Telvalor.Hypermag.Models;
using ElleVo.IO.Telvalor.Hypermag.ViewModels;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.Telvalor.Hypermag.Tests
{
    // HypermagDevice, and so its decode strategies that take it, derives from Device, which names
    // WPF's ResourceDictionary: it fails to load under Mono. The sentences are decoded here as the
    // strategies decode them: checksum checked as the device does, '$' and "*hh" cut off, split on
    // commas, then handed to the data sentence.
    public class HypermagDecodeTests
    {
        // Layout written without a document: $HMxxx,hhmmss.ss, then X,Y,Z,total in nT per sensor.
        // Two sensors at 12:34:56.78; checksum 0x6C is the XOR of the characters between $ and *.
        private const string Hmdat = "$HMDAT,123456.78,1000.5,-2000.25,3000.0,3742.0,-150.0,250.0,48000.0,48001.0*6C";

        private static string[] Fields(string line)
        {
            return line.Substring(1, line.IndexOf('*') - 1).Split(',');
        }

        [Fact]
        public void HmdatSentenceGivesTimeAndOneReadingPerSensor()
        {
            Assert.True(NmeaSentence.IsChecksumValid(Hmdat));

            var sentence = new HmdatDataSentence(TimeSpan.FromSeconds(10), Fields(Hmdat), null);

            Assert.Equal(new TimeSpan(0, 12, 34, 56, 780), sentence.MessageUtc);
            Assert.Equal(2, sentence.SensorsData.Count);
            var first = sentence.SensorsData[0];
            Assert.Equal(1000.5, first.X.NanoTesla, 6);
            Assert.Equal(-2000.25, first.Y.NanoTesla, 6);
            Assert.Equal(3000.0, first.Z.NanoTesla, 6);
            Assert.Equal(3742.0, first.Total.NanoTesla, 6);
            Assert.Equal(48000.0, sentence.SensorsData[1].Z.NanoTesla, 6);
        }

        [Fact]
        public void EmptyComponentIsInvalidSoTheStrategiesDropThatReading()
        {
            // HMSTK is decoded in the HMCOM layout; its second sensor lacks the X component.
            const string hmstk = "$HMSTK,010203.5,10.0,20.0,30.0,37.4,,5.0,6.0,8.8*53";
            Assert.True(NmeaSentence.IsChecksumValid(hmstk));

            var sentence = new HmcomDataSentence(TimeSpan.FromSeconds(10), Fields(hmstk), null);

            Assert.Equal(new TimeSpan(0, 1, 2, 3, 500), sentence.MessageUtc);
            Assert.True(sentence.SensorsData[0].X.IsValid);
            Assert.False(sentence.SensorsData[1].X.IsValid);
            Assert.Equal(5.0, sentence.SensorsData[1].Y.NanoTesla, 6);
        }

        [Fact]
        public void BadChecksumIsRejected()
        {
            Assert.False(NmeaSentence.IsChecksumValid(Hmdat.Replace("*6C", "*6D")));
        }

        [Theory]
        [InlineData("$HMDAT,123456.78,1000.5,-2000.25*42")]                    // no whole sensor group
        [InlineData("$HMDAT,123456.78,1.0,2.0,3.0,3.7,4.0*5C")]               // trailing part of a group
        [InlineData("$HMDAT,123456.78,1.0,2.0,x,3.7*0F")]                      // component that is no number
        public void ShortOrMalformedSentenceThrows(string line)
        {
            Assert.ThrowsAny<Exception>(() => new HmdatDataSentence(TimeSpan.FromSeconds(10), Fields(line), null));
        }

        [Fact]
        public void SavedConfigLoadsBackAndMissingSettingsKeepTheirValues()
        {
            var config = new HypermagConfig { UseMessageTime = false, NumSensors = 2, Latency = TimeSpan.FromSeconds(0.2) };
            var loaded = new HypermagConfig();
            loaded.FromXElement(config.ToXElement("HypermagConfig"));
            Assert.Equal(config, loaded);

            loaded.FromXElement(new XElement("HypermagConfig", new XElement("NumSensors", 3)));
            Assert.Equal(3, loaded.NumSensors);
            Assert.False(loaded.UseMessageTime);
            Assert.Equal(TimeSpan.FromSeconds(0.2), loaded.Latency);
        }

        [Fact]
        public void ConfigDialogKeepsOneSensorAndClampsLatency()
        {
            var viewModel = new HypermagConfigViewModel(new HypermagConfig());

            viewModel.NumSensors = 0;
            viewModel.Latency = "5 s";
            Assert.Equal(1, viewModel.Config.NumSensors);
            Assert.Equal(HypermagConfig.MaximumLatency, viewModel.Config.Latency);

            viewModel.Latency = "not a time";
            Assert.Equal(HypermagConfig.MaximumLatency, viewModel.Config.Latency);
        }
    }
}
