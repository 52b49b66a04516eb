/*
 * Checks DateTimeFormatter output and its view model: POSIX time formatted under a comma-decimal
 * culture, and a reset to defaults followed by a save back to the model.
 */
using System.Globalization;
using System.Threading;
using System;
using ElleVo.IO.ConfigurableOutput.Models;
using ElleVo.IO.ConfigurableOutput.ViewModels;
using Xunit;

namespace ElleVo.IO.ConfigurableOutput.Tests;

public class DateTimeFormatterTests
{
    [Fact]
    public void PosixSecondsUseAPointInACommaCulture()
    {
        var culture = Thread.CurrentThread.CurrentCulture;
        // de-DE uses a comma as its decimal separator. The culture saved above is restored in
        // finally.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var text = new DateTimeFormatter(new CurrentDateTime()) { Format = "POSIX" }.ToFormattedString(",");

            // Whole seconds, a point and exactly three decimals, whatever the culture.
            Assert.Matches(@"^\d+\.\d{3}$", text);
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ResetToDefaultsShowsAndSavesUtcWithTheDateTimeFormat()
    {
        // Starting from Local gives the reset something to change.
        var formatter = new DateTimeFormatter(new CurrentDateTime()) { DateTimeKind = DateTimeKind.Local };
        var viewModel = new DateTimeFormatterViewModel(formatter);
        var raised = false;
        // |= keeps raised true once any notification names DateTimeKind.
        viewModel.PropertyChanged += (s, e) => raised |= e.PropertyName == "DateTimeKind";

        viewModel.SetDefaults();
        viewModel.Save();

        Assert.True(raised);
        Assert.Equal(DateTimeKind.Utc, formatter.DateTimeKind);
        Assert.Equal(DateTimeFormatter.DefaultFormat, formatter.Format);
    }
}
