using System;
using MFORMATSLib;
using Xunit;

namespace ElleVo.Video.Tests
{
    public class FrameRequestTests
    {
        /// <summary>
        /// The player queues the request before waiting on it, so its loop can answer in between.
        /// </summary>
        [Fact]
        public void AFrameSetProvidedBeforeTheWaitStartsIsReturned()
        {
            using (var request = FrameSetRequestToken.CreateFrameRequestToken())
            {
                request.ProvideFrame(new DateTime(2026, 3, 1, 12, 0, 0, DateTimeKind.Utc), new MFFrame[0]);

                Assert.NotNull(request.GetFrame(TimeSpan.FromSeconds(1)));
            }
        }
    }
}
