/*
 * Code-behind of a WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.InertialLabs.MruOpvtHssHr.Views
{
    public partial class ConfigureMruOpvtHssHrView : UserControl
    {
        public ConfigureMruOpvtHssHrView()
        {
            InitializeComponent();
        }
    }
}
