using ElleVo.IO.Gnss.Wrn6;
using Xunit;

namespace ElleVo.IO.Gnss.Tests
{
    public class Wrn6Tests
    {
        // The last word is the checksum slot and is not summed; FF FF adds 0xFFFF, so the
        // two's complement is 0x0001.
        [Fact]
        public void ChecksumCountsAnAllOnesWord()
        {
            var words = new[] { new DataWord(0xFF, 0xFF), new DataWord(0x00, 0x00) };

            Assert.Equal(new DataWord(0x01, 0x00), words.CalculatedCheckSum());
        }

        // Tracking state sits in bits 1-3 of the second byte: 0x06 gives 3.
        [Fact]
        public void StatusWordGivesTrackingState()
        {
            Assert.Equal(TrackingState.CodeLock, new StatusA(new DataWord(0x00, 0x06)).TrackingState);
        }
    }
}
