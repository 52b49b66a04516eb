/*
 * Checks the PKMSLLD position sentence in two ways. It must survive conversion to its protobuf
 * DTO, serialisation, parsing and conversion back. Its wire bytes must also match those worked out
 * by hand from the schema.
 */
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.DataSentences;
using ElleVo.NavViewCore.Protobuf.DataSentences;
using Google.Protobuf;
using Xunit;

namespace ElleVo.NavViewCore.Protobuf.Tests
{
    public class DataSentencesTests
    {
        [Fact]
        public void PositionSentence_SurvivesDtoWireAndBack()
        {
            var sent = PKMSLLD.Create(3, 1709296215.25, Latitude.FromDegrees(59.25), Longitude.FromDegrees(-10.5),
                                      Length.FromMetres(250.5), Length.FromMetres(0.5), Length.FromMetres(0.75),
                                      Length.FromMetres(0.25), "C", PKMSLLD.SubseaINS);

            // This is the full trip: ToDto, serialise, parse, then FromDto.
            var back = Pkmslld.Parser.ParseFrom(sent.ToDto().ToByteArray()).FromDto();

            Assert.Equal(3, back.Id);
            Assert.Equal(1709296215.25, back.PosixTime);
            Assert.Equal(59.25, back.Latitude.DecimalDegrees, 12);
            Assert.Equal(-10.5, back.Longitude.DecimalDegrees, 12);
            Assert.Equal(250.5, back.Depth.Metres, 12);
            Assert.Equal(0.5, back.LatitudeStdDev.Metres, 12);
            Assert.Equal(0.75, back.LongitudeStdDev.Metres, 12);
            Assert.Equal(0.25, back.DepthStdDev.Metres, 12);
            // The depth reference "C" must come back as current sea level.
            Assert.True(back.IsDepthReferenceCurrentSeaLevel);
            // The SubseaINS source must come back as the text "SI".
            Assert.Equal("SI", back.MeasurementSource);
            Assert.Equal(sent.SystemTime, back.SystemTime);
        }

        // Wire form by hand from the descriptor: id is field 1 (varint), depth_referece field 9
        // (length-delimited): 08 02 | 4A 01 'S'. Zero and empty fields are left off the wire.
        [Fact]
        public void PositionSentence_WireFormMatchesSchema()
        {
            var dto = new Pkmslld { Id = 2, DepthReferece = "S" };

            // The tag for field 1 as a varint is (1 << 3) | 0 = 0x08. The tag for field 9 as
            // length-delimited is (9 << 3) | 2 = 0x4A, followed by length 1 and 'S' = 0x53.
            Assert.Equal(new byte[] { 0x08, 0x02, 0x4A, 0x01, 0x53 }, dto.ToByteArray());
            // Parsing those same bytes back, the depth reference "S" must read as the ship
            // reference.
            Assert.True(Pkmslld.Parser.ParseFrom(new byte[] { 0x08, 0x02, 0x4A, 0x01, 0x53 }).FromDto().IsDepthReferenceShip);
        }
    }
}
