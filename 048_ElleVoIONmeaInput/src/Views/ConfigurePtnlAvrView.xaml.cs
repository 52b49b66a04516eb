/*
 * Code-behind of a WPF user control whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NmeaInput.Views
{
    public partial class ConfigurePtnlAvrView : UserControl
    {
        public ConfigurePtnlAvrView()
        {
            InitializeComponent();
        }
    }
}
