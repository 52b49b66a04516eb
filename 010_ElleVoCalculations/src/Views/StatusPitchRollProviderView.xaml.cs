/*
 * WPF user control code-behind; the constructor only calls InitializeComponent on the XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusPitchRollProviderView : UserControl
    {
        public StatusPitchRollProviderView()
        {
            InitializeComponent();
        }
    }
}
