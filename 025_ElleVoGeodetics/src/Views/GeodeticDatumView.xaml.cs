/*
 * Code-behind for a WPF user control whose constructor just loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Geodetics.Views;

public partial class GeodeticDatumView : UserControl
{
    public GeodeticDatumView()
    {
        InitializeComponent();
    }
}
