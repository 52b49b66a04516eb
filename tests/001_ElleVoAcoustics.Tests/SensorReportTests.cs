/*
 * Checks parsing of 6G modem diagnostics and of short sensor parameter strings. The first test
 * reads one bracketed diagnostic line into Diagnostics6G. The second builds each sensor model from
 * its text under de-DE, where decimals use a comma, to show that the dotted numbers are still read
 * correctly. The previous culture is restored in finally.
 */
using System;
using System.Globalization;
using System.Threading;
using ElleVo.Acoustics.Models;
using Xunit;

namespace ElleVo.Acoustics.Tests
{
    public class SensorReportTests
    {
        [Fact]
        public void DiagnosticInTheDocumentedFormatIsRead()
        {
            // SNR3.9 is expected as 4, so the signal-to-noise value is rounded to a whole number,
            // not truncated. DBV11 gives the amplitude and CRP4 the telemetry sync confidence. TEL
            // and DOP are present but not checked.
            var diagnostics = new Diagnostics6G(DateTime.UtcNow, "[XCX;XC15045,SNR3.9,DBV11,CRP4,IFL16107,FEC37,TEL76,DOP176]");

            Assert.True(diagnostics.DataReceived);
            Assert.Equal((15045, 4, 11), (diagnostics.CrossCorrelation, diagnostics.SignalToNoise, diagnostics.Amplitude));
            Assert.Equal((4, 16107, 37), (diagnostics.TelemetrySyncConfidence, diagnostics.InterferenceLevel, diagnostics.ForwardErrorCorrection));
        }

        [Fact]
        public void DottedSensorValuesAreReadUnderACommaDecimalCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var time = DateTime.UtcNow;
                // The value splits at its sign characters: heading 123.4, roll +1.5, pitch -0.5.
                var hrp = new HeadingRollPitchData(time, new Parameter("HRP123.4+1.5-0.5"), "1201");
                var inclination = new InclinationData(time, new Parameter("INC-1.5+2.5"), "1201");
                // The text before ";" is the temperature, 4.25. The AG field, 1.5, is read as an
                // age in seconds.
                var temperature = new TemperatureData(time, new Parameter("T4.25;AG1.5"), "1201");
                // Worked: -45.5 and 45.5 are the pitch/roll limits, and after AC, 0.5 is the
                // heading accuracy and 0.1 the pitch/roll accuracy.
                var gyro = new Gyro("HRP-45.5;45.5;AC0.5/0.1");
                var inclinometer = new Inclinometer("INC-15.5;15.5;ACC0.2");
                var pressure = new PressureData(time, new Parameter("PR1013.25"), "1201");
                var velocity = new SoundVelocityData(time, new Parameter("SV1500.5"), "1201");

                Assert.Equal((123.4, 1.5, -0.5), (hrp.Heading.DecimalDegrees, hrp.Roll.DecimalDegrees, hrp.Pitch.DecimalDegrees));
                Assert.Equal((-1.5, 2.5), (inclination.Roll.DecimalDegrees, inclination.Pitch.DecimalDegrees));
                Assert.Equal(4.25, temperature.Temperature);
                Assert.Equal(TimeSpan.FromSeconds(1.5), temperature.Age);
                Assert.Equal((-45.5, 45.5, 0.5, 0.1), (gyro.PitchRollMin.DecimalDegrees, gyro.PitchRollMax.DecimalDegrees, gyro.HeadingAccuracy.DecimalDegrees, gyro.PitchRollAccuracy.DecimalDegrees));
                Assert.Equal((-15.5, 15.5, 0.2), (inclinometer.Min.DecimalDegrees, inclinometer.Max.DecimalDegrees, inclinometer.Accuracy.DecimalDegrees));
                Assert.Equal(1013.25, pressure.Pressure.Millibars, 9);
                Assert.Equal(1500.5, velocity.SoundVelocity.MetresPerSecond, 9);
            }
            finally
            {
                // The culture is restored even on failure, so other tests on this thread parse
                // under their own culture.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
