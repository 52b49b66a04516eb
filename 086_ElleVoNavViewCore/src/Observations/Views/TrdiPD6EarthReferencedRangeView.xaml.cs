/*
 * WPF code-behind for TrdiPD6EarthReferencedRangeView; the constructor only loads its XAML-defined
 * content and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views;

public partial class TrdiPD6EarthReferencedRangeView : UserControl
{
    public TrdiPD6EarthReferencedRangeView()
    {
        InitializeComponent();
    }
}
