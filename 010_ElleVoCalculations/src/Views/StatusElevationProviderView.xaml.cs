/*
 * WPF user control code-behind; the constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusElevationProviderView : UserControl
    {
        public StatusElevationProviderView()
        {
            InitializeComponent();
        }
    }
}
