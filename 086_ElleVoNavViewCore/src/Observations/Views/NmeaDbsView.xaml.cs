/*
 * Code-behind for the NMEA DBS view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views;

public partial class NmeaDbsView : UserControl
{
    public NmeaDbsView()
    {
        InitializeComponent();
    }
}
