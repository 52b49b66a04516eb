/*
 * Code-behind of a WPF user control; its layout and bindings all come from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableOutput.Views
{
    public partial class ConfigureOutputStringView : UserControl
    {
        public ConfigureOutputStringView()
        {
            InitializeComponent();
        }
    }
}
