/*
 * Code-behind for the CRD reports configuration view; it loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Nasnet.Views
{
    public partial class ConfigureCrdReportsView : UserControl
    {
        public ConfigureCrdReportsView()
        {
            InitializeComponent();
        }
    }
}
