// Stand-in for Infragistics: a range of a zoombar, as fractions (0..1) of the whole.
using System.ComponentModel;

namespace Infragistics.Controls;

public class Range : INotifyPropertyChanged
{
    private double minimum;
    private double maximum = 1d;

    public double Minimum
    {
        get => minimum;
        set
        {
            if (minimum == value) return;
            minimum = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Minimum)));
        }
    }

    public double Maximum
    {
        get => maximum;
        set
        {
            if (maximum == value) return;
            maximum = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Maximum)));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
}
