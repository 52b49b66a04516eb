/*
 * Code-behind for the NMEA DPT view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views;

public partial class NmeaDptView : UserControl
{
    public NmeaDptView()
    {
        InitializeComponent();
    }
}
