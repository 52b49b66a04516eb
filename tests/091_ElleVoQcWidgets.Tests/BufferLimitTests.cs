using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Linq;
using ElleVo.Framework.LocalStorage;
using ElleVo.QcWidgets.Models;
using Xunit;

namespace ElleVo.QcWidgets.Tests;

/// <summary>
/// The buffer limits are static, so every test touching them lives in this one class, whose tests
/// xunit runs one after another. The part's monitors hold WPF colours and do not load under Mono,
/// so the shared base is reached through a bare subclass.
/// </summary>
public class BufferLimitTests
{
    private class Monitor : QcObservationMonitor
    {
        public override void Initialize()
        {
        }

        public override void Cleanup()
        {
        }
    }

    [Theory]
    [InlineData(0.5, 1)]
    [InlineData(7200, 3600)]
    [InlineData(90, 90)]
    public void Buffer_duration_is_clamped_to_the_limits(double seconds, double expected)
    {
        var monitor = new Monitor { BufferDuration = TimeSpan.FromSeconds(seconds) };

        Assert.Equal(TimeSpan.FromSeconds(expected), monitor.BufferDuration);
    }

    [Fact]
    public void Saved_monitor_settings_read_back_with_the_buffer_clamped()
    {
        var saved = new Monitor { ShowLegend = false, ShowTable = false, BufferDuration = TimeSpan.FromMinutes(5) };
        var read = new Monitor();
        read.FromXElement(saved.ToXElement("Monitor"));
        Assert.Equal(TimeSpan.FromMinutes(5), read.BufferDuration);
        Assert.False(read.ShowLegend);
        Assert.False(read.ShowTable);

        // Two hours written by hand come back as the one-hour maximum.
        read.FromXElement(new XElement("Monitor", new XElement("BufferDuration", "PT2H")));
        Assert.Equal(TimeSpan.FromHours(1), read.BufferDuration);
    }

    [Fact]
    public void Module_takes_the_limits_from_local_storage()
    {
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        var storage = new LocalStorage(path);
        storage.Store("QcWidgets:MinBuffer", 5);
        storage.Store("QcWidgets:MaxBuffer", 120);
        storage.Persist();
        // MEF builds the module through its private constructor; the test skips it likewise.
        var module = (QcWidgetsModule)FormatterServices.GetUninitializedObject(typeof(QcWidgetsModule));
        try
        {
            module.Load(new LocalStorage(path));
            Assert.Equal(TimeSpan.FromSeconds(5), new Monitor { BufferDuration = TimeSpan.Zero }.BufferDuration);
            Assert.Equal(TimeSpan.FromSeconds(120), new Monitor { BufferDuration = TimeSpan.FromHours(1) }.BufferDuration);

            // Without stored entries the limits are 1 s and one hour.
            module.Load(new LocalStorage(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json")));
            Assert.Equal(TimeSpan.FromSeconds(1), QcObservationMonitor.MinBufferDuration);
            Assert.Equal(TimeSpan.FromHours(1), QcObservationMonitor.MaxBufferDuration);
        }
        finally
        {
            QcObservationMonitor.MinBufferDuration = TimeSpan.FromSeconds(1);
            QcObservationMonitor.MaxBufferDuration = TimeSpan.FromMinutes(60);
            File.Delete(path);
        }
    }
}
