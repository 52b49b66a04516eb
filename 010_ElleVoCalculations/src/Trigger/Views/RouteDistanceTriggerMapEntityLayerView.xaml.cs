/*
 * WPF user control code-behind; construction loads the XAML markup via InitializeComponent and
 * performs no other work.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Trigger.Views
{
    public partial class RouteDistanceTriggerMapEntityLayerView : UserControl
    {
        public RouteDistanceTriggerMapEntityLayerView()
        {
            InitializeComponent();
        }
    }
}
