/*
 * WPF user control code-behind whose constructor just calls InitializeComponent to build the XAML
 * layout.
 */
using System.Windows.Controls;

namespace ElleVo.QcWidgets.Views
{
    public partial class ConfigureInclinationMonitorView : UserControl
    {
        public ConfigureInclinationMonitorView()
        {
            InitializeComponent();
        }
    }
}
