/*
 * Checks that Ranger control requests are written, and replies read, with a decimal point whatever
 * the thread culture is. InCommaCulture runs each check under de-DE, where the decimal separator
 * is a comma, so any culture-dependent formatting would show up as "2,5" or as a misread value.
 */
using System;
using System.Globalization;
using System.Threading;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Acoustics.IO.RangerControl;
using ElleVo.Common.Units;
using Xunit;

namespace ElleVo.Acoustics.Tests
{
    public class RangerControlTests
    {
        private static void InCommaCulture(Action action)
        {
            var old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            // The finally block restores the previous culture even when an assertion throws, so
            // later tests on the same thread do not run under de-DE.
            try { action(); }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Fact]
        public void RequestsAreWrittenWithADecimalPointOnACommaCultureMachine()
        {
            InCommaCulture(() =>
            {
                // The update time is 2.5 s and the turnaround is 150 ms. The request must end
                // "Update=2.5,TAT=150.0": seconds with no trailing zero, milliseconds with one
                // decimal place.
                var add = new AddTransponder(RangerTransponderType.WSM, "1201", "10", "11", TimeSpan.FromSeconds(2.5), TimeSpan.FromMilliseconds(150));

                Assert.EndsWith(",Update=2.5,TAT=150.0", add.GetRequestString());
                Assert.Equal("Application,Set,Convergence=1.5", new SetConvergence(Angle.FromDegrees(1.5)).GetRequestString());
            });
        }

        [Fact]
        public void RepliesWithADecimalPointAreReadOnACommaCultureMachine()
        {
            InCommaCulture(() =>
            {
                // Each reply is given with its trailing carriage return, as it arrives from the
                // device, and the factory must still read the number after "=".
                var get = (GetConvergenceResponse)RangerResponseFactory.Create("Application,Get,Convergence=1.5\r", TimeSpan.Zero);
                var set = (SetConvergenceResponse)RangerResponseFactory.Create("Application,Set,Convergence=1.5\r", TimeSpan.Zero);
                var sv = (GetSoundVelocityResponse)RangerResponseFactory.Create("Application,Get,SoundVelocity=1500.5\r", TimeSpan.Zero);

                Assert.Equal(1.5, get.Convergence.DecimalDegrees, 9);
                Assert.Equal(1.5, set.Convergence.DecimalDegrees, 9);
                Assert.Equal(1500.5, sv.Velocity.MetresPerSecond, 9);
            });
        }
    }
}
