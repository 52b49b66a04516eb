/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class ConfigDepthFromPressureCalculationView : UserControl
    {
        public ConfigDepthFromPressureCalculationView()
        {
            InitializeComponent();
        }
    }
}
