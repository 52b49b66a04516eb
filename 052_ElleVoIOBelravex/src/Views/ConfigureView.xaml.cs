/*
 * Code-behind of a WPF user control; construction only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Belravex.Views
{
    public partial class ConfigureView : UserControl
    {
        public ConfigureView()
        {
            InitializeComponent();
        }
    }
}
