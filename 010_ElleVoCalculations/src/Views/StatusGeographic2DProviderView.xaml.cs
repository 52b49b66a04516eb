/*
 * WPF user control code-behind; its constructor does nothing beyond calling InitializeComponent on
 * the markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusGeographic2DProviderView : UserControl
    {
        public StatusGeographic2DProviderView()
        {
            InitializeComponent();
        }
    }
}
