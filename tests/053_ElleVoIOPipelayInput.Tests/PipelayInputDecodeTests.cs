using System;
using System.Linq;
using System.Text;
using ElleVo.Common.Helpers;
using ElleVo.IO.PipelayInput.DataSentences;
using ElleVo.IO.PipelayInput.Models;
using ElleVo.NavViewCore.Observations;
using Xunit;

namespace ElleVo.IO.PipelayInput.Tests
{
    public class PipelayInputDecodeTests
    {
        // Version 1.1: date, time, EPSG, touchdown E/N/depth/flag, structure E/N/depth, ROV1 and
        // ROV2 E/N/heading/pitch/roll/depth/altitude/temperature, vessel E/N/height/heading/pitch/
        // roll/heave, lower tensioner E/N/height, checksum.
        private const string Line = "$PipeLayViewVer1.1,2024/05/06,12:30:15.5,23031,500000,6000000,95.5,0,"
            + "500010,6000010,96,500020,6000020,45.5,1.5,-2.5,90.25,3.5,8.5,,,,,,,,,"
            + "500100,6000100,1.2,180,0.5,-0.5,0.1,500050,6000050,2*00\r\n";

        private static PipelayInputDataSentenceV1_1 Decode(string line)
        {
            var strategy = new PipelayInputVersion1DecodeStrategy(new UniqueCategory("Test"), "PipelayInput");
            PipelayInputDataSentenceV1_1 sentence = null;
            strategy.DataSource.NewDataSentence += (s, e) => sentence = (PipelayInputDataSentenceV1_1)e.DataSentence;
            strategy.Decode(TimeSpan.FromSeconds(1), Encoding.ASCII.GetBytes(line), line);
            return sentence;
        }

        // A full decode is not tested: the positions go through Geodesy.Instance's working CRS,
        // which needs the geodetic database that the tests do not set up.
        [Fact]
        public void EachVersionKnowsItsOwnHeader()
        {
            Assert.True(PipelayInputDataSentenceV1_1.ThisIsMe(Line));
            Assert.False(PipelayInputDataSentenceV1_2.ThisIsMe(Line));
            Assert.True(PipelayInputDataSentenceV1_2.ThisIsMe(Line.Replace("Ver1.1", "Ver1.2")));
        }

        [Fact]
        public void BadDateThrows()
        {
            Assert.Throws<FormatException>(() => Decode(Line.Replace("2024/05/06", "06-05-2024")));
        }
    }
}
