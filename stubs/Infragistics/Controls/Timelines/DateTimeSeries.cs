// Stand-in for Infragistics: timeline series and their entries (an event at a time, lasting a while).
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Infragistics.Controls.Timelines;

public abstract class TimelineSeries : Control
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(nameof(Title), typeof(string), typeof(TimelineSeries));

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
}

public class DateTimeSeries : TimelineSeries
{
    public ObservableCollection<DateTimeEntry> Entries { get; } = new ObservableCollection<DateTimeEntry>();
}

public class DateTimeEntry
{
    public DateTime Time { get; set; }

    public TimeSpan Duration { get; set; }

    /// <summary>The end of the entry: its time plus its duration.</summary>
    public DateTime EndTime => Time + Duration;
}
