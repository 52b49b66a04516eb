/*
 * Code-behind of a WPF user control whose constructor only loads XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.InertialLabs.MruOpvt.Views
{
    public partial class ConfigureMruOpvtView : UserControl
    {
        public ConfigureMruOpvtView()
        {
            InitializeComponent();
        }
    }
}
