/*
 * A WPF user control with no logic beyond loading its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.Views
{
    public partial class ConfigureIoStrategyView : UserControl
    {
        public ConfigureIoStrategyView()
        {
            InitializeComponent();
        }
    }
}
