/*
 * WPF code-behind for OnePpsView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views;

public partial class OnePpsView : UserControl
{
    public OnePpsView()
    {
        InitializeComponent();
    }
}
