/*
 * Checks the RTCM bit readers: reading an MSB-first integer field from a BitArray, and decoding
 * the station health bits of the second RTCM 2 header word.
 */
using System.Collections;
using System.Linq;
using ElleVo.NavViewCore.RTCM;
using ElleVo.NavViewCore.RTCM.RTCM2;
using Xunit;

namespace ElleVo.NavViewCore.Tests
{
    public class RtcmTests
    {
        [Fact]
        public void ASixteenBitFieldWithItsHighBitSetIsRead()
        {
            var bits = new BitArray(Enumerable.Repeat(true, 16).ToArray());

            // Sixteen set bits must read as 65535, not as a negative value.
            Assert.Equal(65535, Bits.GetIntFromBitArrayMSB(bits, 0, 16));
        }

        [Fact]
        public void TheSecondHeaderWordReadsTheThreeHealthBits()
        {
            // Second word: 13-bit Z-count, 3-bit sequence, 5-bit word count, then health 101 (MSB first).
            var bits = new BitArray(60);
            // Bits 51 and 53 are set and 52 is clear, giving the health pattern 101.
            bits[51] = true;
            bits[53] = true;

            Assert.Equal(StationHealth.UDRESCaleFactor01, new RTCM2Header2(bits).Health);
        }
    }
}
