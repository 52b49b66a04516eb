/*
 * WPF user control whose constructor loads the layout declared in its paired XAML file.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.GeoRefLeverArm.Views
{
    public partial class SensorConfigView : UserControl
    {
        public SensorConfigView()
        {
            InitializeComponent();
        }
    }
}
