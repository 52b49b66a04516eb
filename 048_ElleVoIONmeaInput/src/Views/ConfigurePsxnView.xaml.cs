/*
 * WPF user control code-behind; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NmeaInput.Views
{
    public partial class ConfigurePsxnView : UserControl
    {
        public ConfigurePsxnView()
        {
            InitializeComponent();
        }
    }
}
