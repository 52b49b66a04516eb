using ElleVo.NavViewCore.Protobuf.State;
using Google.Protobuf;
using Xunit;

namespace ElleVo.NavViewCore.Protobuf.Tests
{
    public class StateTests
    {
        // The nullable doubles travel in wrapper messages, so a zero (field 2: tag 0x12 and an
        // empty wrapper, 12 00) stays apart from a missing value, which is not sent at all.
        [Fact]
        public void DitGoState_KeepsZeroApartFromMissing()
        {
            var sent = new DitGoState { CurrentCableCount = 0.0, CurrentCableSpeed = 1.5, NextCableBodyIndex = 3, IsMarkTriggerEnabled = true };

            var wire = sent.ToByteArray();
            Assert.Equal(new byte[] { 0x12, 0x00 }, new[] { wire[0], wire[1] });
            var back = DitGoState.Parser.ParseFrom(wire);

            Assert.Equal(0.0, back.CurrentCableCount);
            Assert.Equal(1.5, back.CurrentCableSpeed);
            Assert.Null(back.DistanceTo);
            Assert.Null(back.TimeTo);
            Assert.Equal(3, back.NextCableBodyIndex);
            Assert.True(back.IsMarkTriggerEnabled);
            Assert.Equal(sent, back);
        }
    }
}
