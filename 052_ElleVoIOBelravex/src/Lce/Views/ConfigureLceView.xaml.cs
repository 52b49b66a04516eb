/*
 * WPF user control code-behind; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Belravex.Lce.Views
{
    public partial class ConfigureLceView : UserControl
    {
        public ConfigureLceView()
        {
            InitializeComponent();
        }
    }
}
