/*
 * WPF code-behind for TrdiPD6EarthReferencedVelocityView; the constructor only loads its
 * XAML-defined content and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views;

public partial class TrdiPD6EarthReferencedVelocityView : UserControl
{
    public TrdiPD6EarthReferencedVelocityView()
    {
        InitializeComponent();
    }
}
