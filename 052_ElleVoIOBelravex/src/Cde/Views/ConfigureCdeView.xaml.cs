/*
 * WPF user control code-behind; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Belravex.Cde.Views
{
    public partial class ConfigureCdeView : UserControl
    {
        public ConfigureCdeView()
        {
            InitializeComponent();
        }
    }
}
