/*
 * Checks InclinationMonitorConfig in three ways: its XML round trip, the defaults it keeps when
 * elements are missing, and Equals telling apart configs that differ in a single setting.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Units;
using ElleVo.QcWidgets.Models;
using Xunit;

namespace ElleVo.QcWidgets.Tests;

public class InclinationMonitorConfigTests
{
    [Fact]
    public void Saved_config_reads_back_equal()
    {
        var config = new InclinationMonitorConfig
        {
            Name = "Crane tilt",
            PitchRollDataSourceId = Guid.NewGuid(),
            HistoryDuration = TimeSpan.FromMinutes(7),
            ChartDisplayType = ChartDisplayType.Level,
            RotatePitchRoll = true,
            ReferenceHeadingDataSourceId = Guid.NewGuid(),
            TargetHeading = Angle.FromDegrees(135),
            MinimumAcceptedValue = Angle.FromDegrees(-4),
            MaximumAcceptedValue = Angle.FromDegrees(6),
        };

        // Printing and reparsing the element means the values must survive their text form, not
        // only the in-memory XElement.
        var xml = XElement.Parse(config.ToXElement("Config").ToString());
        var read = InclinationMonitorConfig.Create(xml);

        // Equals is the broad check; the two angle asserts below confirm that values actually came
        // back, not only that both sides compare equal.
        Assert.True(read.Equals(config));
        Assert.Equal(135, read.TargetHeading.DecimalDegrees, 9);
        Assert.Equal(6, read.MaximumAcceptedValue.DecimalDegrees, 9);
    }

    [Fact]
    public void Missing_elements_keep_the_defaults()
    {
        var read = InclinationMonitorConfig.Create(new XElement("Config", new XElement("Name", "Only name")));

        Assert.Equal("Only name", read.Name);
        // These are the defaults for elements absent from the XML: a 2-minute history, the Tilt
        // chart and an accepted range of -10° to +10°.
        Assert.Equal(TimeSpan.FromMinutes(2), read.HistoryDuration);
        Assert.Equal(ChartDisplayType.Tilt, read.ChartDisplayType);
        Assert.Equal(-10, read.MinimumAcceptedValue.DecimalDegrees, 9);
        Assert.Equal(10, read.MaximumAcceptedValue.DecimalDegrees, 9);
    }

    [Fact]
    public void Configs_differing_in_one_setting_are_not_equal()
    {
        var config = new InclinationMonitorConfig();
        // Changing only MaximumAcceptedValue on a copy checks that Equals catches one differing
        // setting, while an unchanged copy must still compare equal.
        var other = new InclinationMonitorConfig(config) { MaximumAcceptedValue = Angle.FromDegrees(12) };

        Assert.False(config.Equals(other));
        Assert.True(config.Equals(new InclinationMonitorConfig(config)));
    }
}
