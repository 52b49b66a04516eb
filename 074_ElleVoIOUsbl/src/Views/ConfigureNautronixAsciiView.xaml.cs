/*
 * Code-behind for the Nautronix ASCII configuration view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class ConfigureNautronixAsciiView : UserControl
    {
        public ConfigureNautronixAsciiView()
        {
            InitializeComponent();
        }
    }
}
