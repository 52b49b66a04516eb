using System.Globalization;
using System.Threading;
using ElleVo.IO.ConfigurableOutput.Models;
using Xunit;

namespace ElleVo.IO.ConfigurableOutput.Tests;

public class DateTimeFormatterTests
{
    [Fact]
    public void PosixSecondsUseAPointInACommaCulture()
    {
        var culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var text = new DateTimeFormatter(new CurrentDateTime()) { Format = "POSIX" }.ToFormattedString(",");

            // The whole string must be digits, a point and exactly three decimals, so the comma
            // culture must not leak into the seconds.
            Assert.Matches(@"^\d+\.\d{3}$", text);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
