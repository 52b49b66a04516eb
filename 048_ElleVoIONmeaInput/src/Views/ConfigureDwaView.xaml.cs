/*
 * Code-behind for the DWA configuration view; it loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NmeaInput.Views
{
    public partial class ConfigureDwaView : UserControl
    {
        public ConfigureDwaView()
        {
            InitializeComponent();
        }
    }
}
