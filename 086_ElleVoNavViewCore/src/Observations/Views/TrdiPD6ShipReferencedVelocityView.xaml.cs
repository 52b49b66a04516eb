/*
 * WPF code-behind for TrdiPD6ShipReferencedVelocityView; the constructor only loads its
 * XAML-defined content and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views;

public partial class TrdiPD6ShipReferencedVelocityView : UserControl
{
    public TrdiPD6ShipReferencedVelocityView()
    {
        InitializeComponent();
    }
}
