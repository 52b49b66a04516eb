/*
 * Checks that a sensor data request writes its wait time with a decimal point while the thread
 * culture uses a comma.
 */
using System;
using System.Globalization;
using System.Threading;
using ElleVo.Acoustics.IO.G6Transceiver;
using ElleVo.Acoustics.Models;
using Xunit;

namespace ElleVo.Acoustics.Tests
{
    public class G6TransceiverRequestTests
    {
        [Fact]
        public void SensorWaitIsSentWithADecimalPointOnACommaCultureMachine()
        {
            // Restoring the culture in finally keeps a failed assertion from leaving later code on
            // this thread under de-DE.
            var old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var request = new RequestSensorData(SensorType.Temperature) { SensorTimeWait = TimeSpan.FromSeconds(1.5) };

                // SWT1.5, not SWT1,5, shows the wait is formatted without the thread culture.
                Assert.Equal("SENS:SWT1.5,T", request.GetRequestString());
            }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }
    }
}
