/*
 * Code-behind for a WPF user control; the constructor only calls InitializeComponent, loading the
 * layout defined in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Trigger.Views
{
    public partial class ConfigureRouteDistanceTriggerCalculationView : UserControl
    {
        public ConfigureRouteDistanceTriggerCalculationView()
        {
            InitializeComponent();
        }
    }
}
