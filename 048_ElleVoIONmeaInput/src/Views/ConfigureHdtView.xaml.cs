/*
 * Code-behind for the HDT configuration view; it loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NmeaInput.Views
{
    public partial class ConfigureHdtView : UserControl
    {
        public ConfigureHdtView()
        {
            InitializeComponent();
        }
    }
}
