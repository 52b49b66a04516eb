/*
 * Code-behind for the PSIM LBP configuration view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class ConfigurePsimLbpView : UserControl
    {
        public ConfigurePsimLbpView()
        {
            InitializeComponent();
        }
    }
}
