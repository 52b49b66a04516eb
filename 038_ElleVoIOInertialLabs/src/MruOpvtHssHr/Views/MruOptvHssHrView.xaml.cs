/*
 * Code-behind of a WPF user control; it only loads XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.InertialLabs.MruOpvtHssHr.Views;

public partial class MruOptvHssHrView : UserControl
{
    public MruOptvHssHrView()
    {
        InitializeComponent();
    }
}
