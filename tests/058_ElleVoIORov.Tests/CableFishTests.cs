using System;
using System.Runtime.Serialization;
using System.Xml.Linq;
using ElleVo.IO.Rov.CableFish.Models;
using Xunit;

namespace ElleVo.IO.Rov.Tests
{
    // The decode strategy takes the working projected CRS from Geodesy.Instance, which needs the
    // geodetic database; the sentence it builds from the split line is tested here.
    public class CableFishTests
    {
        private static string[] Split(string line) => line.Split(',', '*');

        [Fact]
        public void SentenceReadsFieldsInOrder()
        {
            var sentence = new CableFishDataSentence(TimeSpan.FromSeconds(1),
                Split("$CFISH,2.5,3.2,45.6,-1.2,48.8,500123.45,6700123.45,120.0"));

            Assert.Equal(2.5, sentence.Pitch.DecimalDegrees, 9);
            Assert.Equal(3.2, sentence.Altitude.Metres, 9);
            Assert.Equal(45.6, sentence.Depth.Metres, 9);
            Assert.Equal(-1.2, sentence.Roll.DecimalDegrees, 9);
            Assert.Equal(48.8, sentence.WaterDepth.Metres, 9);
            Assert.Equal(500123.45, sentence.Easting, 9);
            Assert.Equal(6700123.45, sentence.Northing, 9);
            Assert.Equal(120.0, sentence.Layback.Metres, 9);
        }

        [Fact]
        public void CopiedConfigKeepsItsLatency()
        {
            // The settings dialog edits a copy and the strategy's UpdateConfig copies it again. (The
            // plain constructor reads Geodesy.Instance's working CRS, so the config is read from XML.)
            var config = (CableFishConfig)FormatterServices.GetUninitializedObject(typeof(CableFishConfig));
            config.FromXElement(XElement.Parse("<Config><Projected2DCrsCode>32631</Projected2DCrsCode><Latency>PT1.5S</Latency></Config>"));

            var copy = new CableFishConfig(new CableFishConfig(config));

            Assert.Equal(TimeSpan.FromSeconds(1.5), copy.Latency);
            Assert.Equal(config, copy);
        }

        [Fact]
        public void WrongFieldCountOrBadGridThrows()
        {
            Assert.Throws<ArgumentException>(() => new CableFishDataSentence(TimeSpan.Zero, Split("$CFISH,2.5,3.2,45.6,-1.2,48.8,500123.45,6700123.45")));
            Assert.Throws<ArgumentException>(() => new CableFishDataSentence(TimeSpan.Zero, Split("$CFISH,2.5,3.2,45.6,-1.2,48.8,500123.45,6700123.45,120.0*5C")));

            // Blank fields only make that reading invalid; a blank easting becomes NaN.
            var sentence = new CableFishDataSentence(TimeSpan.Zero, Split("$CFISH,,3.2,45.6,-1.2,48.8,,6700123.45,120.0"));
            Assert.False(sentence.Pitch.IsValid);
            Assert.True(double.IsNaN(sentence.Easting));
            Assert.Equal(120.0, sentence.Layback.Metres, 9);
        }

        [Fact]
        public void CommaCultureStillReadsPointDecimals()
        {
            var sentence = Culture.Comma(() => new CableFishDataSentence(TimeSpan.Zero,
                Split("$CFISH,2.5,3.2,45.6,-1.2,48.8,500123.45,6700123.45,120.5")));

            Assert.Equal(2.5, sentence.Pitch.DecimalDegrees, 9);
            Assert.Equal(500123.45, sentence.Easting, 9);
            Assert.Equal(120.5, sentence.Layback.Metres, 9);
        }
    }
}
