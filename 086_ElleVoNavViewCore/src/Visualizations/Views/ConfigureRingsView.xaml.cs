/*
 * WPF user control; InitializeComponent in the constructor loads the layout from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Visualizations.Views
{
    public partial class ConfigureRingsView : UserControl
    {
        public ConfigureRingsView()
        {
            InitializeComponent();
        }
    }
}
