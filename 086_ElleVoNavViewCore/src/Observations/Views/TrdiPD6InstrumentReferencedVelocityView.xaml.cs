/*
 * WPF code-behind for TrdiPD6InstrumentReferencedVelocityView; the constructor only loads its
 * XAML-defined content, holding no logic beyond that.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views;

public partial class TrdiPD6InstrumentReferencedVelocityView : UserControl
{
    public TrdiPD6InstrumentReferencedVelocityView()
    {
        InitializeComponent();
    }
}
