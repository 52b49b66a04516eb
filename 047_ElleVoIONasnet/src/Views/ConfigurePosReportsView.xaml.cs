/*
 * Code-behind for the POS reports configuration view; it loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Nasnet.Views
{
    public partial class ConfigurePosReportsView : UserControl
    {
        public ConfigurePosReportsView()
        {
            InitializeComponent();
        }
    }
}
