/*
 * Code-behind for the HPR400 configuration view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class ConfigureHpr400View : UserControl
    {
        public ConfigureHpr400View()
        {
            InitializeComponent();
        }
    }
}
