/*
 * Code-behind for a WPF user control whose constructor only loads the XAML-defined content through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Trigger.Views
{
    public partial class StatusOfRouteDistanceTriggerCalculationView : UserControl
    {
        public StatusOfRouteDistanceTriggerCalculationView()
        {
            InitializeComponent();
        }
    }
}
