// Stand-in for Infragistics: the zoombar whose Range selects part of a timeline; ZoomChanged follows every change of it.
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Infragistics.Controls;

public class ZoomChangedEventArgs : EventArgs
{
    public ZoomChangedEventArgs(Range newRange)
    {
        NewRange = newRange;
    }

    public Range NewRange { get; }
}

public class XamZoombar : Control
{
    private Range range;

    public XamZoombar()
    {
        Range = new Range();
    }

    public Range Range
    {
        get => range;
        set
        {
            if (range != null) range.PropertyChanged -= OnRangePropertyChanged;
            range = value ?? new Range();
            range.PropertyChanged += OnRangePropertyChanged;
            ZoomChanged?.Invoke(this, new ZoomChangedEventArgs(range));
        }
    }

    public event EventHandler<ZoomChangedEventArgs> ZoomChanged;

    private void OnRangePropertyChanged(object sender, PropertyChangedEventArgs e) => ZoomChanged?.Invoke(this, new ZoomChangedEventArgs(range));
}
