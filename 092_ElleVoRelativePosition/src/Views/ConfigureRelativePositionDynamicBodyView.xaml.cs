/*
 * Code-behind for a WPF user control; its constructor does nothing beyond calling
 * InitializeComponent to build the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.RelativePosition.Views
{
    public partial class ConfigureRelativePositionDynamicBodyView : UserControl
    {
        public ConfigureRelativePositionDynamicBodyView()
        {
            InitializeComponent();
        }
    }
}
