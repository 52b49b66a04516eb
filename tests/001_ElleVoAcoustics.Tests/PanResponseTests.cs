/*
 * Checks that Pan depth replies parse under a comma-decimal culture, and that replies without a
 * depth come back in the Error state.
 */
using System;
using System.Globalization;
using System.Threading;
using ElleVo.Acoustics.IO.Pan;
using Xunit;

namespace ElleVo.Acoustics.Tests
{
    public class PanResponseTests
    {
        [Fact]
        public void DepthWithADecimalPointIsReadOnACommaCultureMachine()
        {
            var old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The reply echoes CD1201 before the C: address and the D= depth. Under de-DE a
                // culture-bound parse would read "12.5" as 125, so 12.5 metres shows the depth is
                // read without the culture.
                var response = (DepthResponse)PanResponseFactory.Create("CD1201 C:1201,D=12.5,E=0\r", TimeSpan.Zero);

                Assert.Equal("1201", response.Address);
                Assert.Equal(12.5, response.Depth.Metres, 9);
                Assert.Equal(ResponeState.Ok, response.ResponeState);
            }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void RepliesWithoutADepthAreErrors()
        {
            // A reply ending in a question mark and a reply carrying ERROR must both give an Error
            // response, not null or an exception.
            Assert.Equal(ResponeState.Error, PanResponseFactory.Create("CD1201?", TimeSpan.Zero).ResponeState);
            Assert.Equal(ResponeState.Error, PanResponseFactory.Create("CD1201 ERROR\r", TimeSpan.Zero).ResponeState);
        }
    }
}
