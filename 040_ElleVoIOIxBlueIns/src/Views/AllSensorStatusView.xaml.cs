/*
 * Code-behind that only loads the XAML for the all-sensor status control.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class AllSensorStatusView : UserControl
    {
        public AllSensorStatusView()
        {
            InitializeComponent();
        }
    }
}
