// Stand-in for Infragistics: the horizontal axis of dates, read from each item's DateTimeMemberPath.
using System.Windows;

namespace Infragistics.Controls.Charts;

/// <summary>
/// This stub scales by item index through CategoryAxisBase and ignores the dates, so items sit
/// evenly spaced, whereas Infragistics spaces them by time when DisplayType is Continuous.
/// </summary>
public class CategoryDateTimeXAxis : CategoryAxisBase
{
    public static readonly DependencyProperty DateTimeMemberPathProperty = DependencyProperty.Register(nameof(DateTimeMemberPath), typeof(string), typeof(CategoryDateTimeXAxis));
    public static readonly DependencyProperty DisplayTypeProperty = DependencyProperty.Register(nameof(DisplayType), typeof(TimeAxisDisplayType), typeof(CategoryDateTimeXAxis));

    public string DateTimeMemberPath
    {
        get => (string)GetValue(DateTimeMemberPathProperty);
        set => SetValue(DateTimeMemberPathProperty, value);
    }

    public TimeAxisDisplayType DisplayType
    {
        get => (TimeAxisDisplayType)GetValue(DisplayTypeProperty);
        set => SetValue(DisplayTypeProperty, value);
    }
}

/// <summary>
/// This stub holds only Continuous, whereas Infragistics also has Discrete.
/// </summary>
public enum TimeAxisDisplayType
{
    Continuous,
}
