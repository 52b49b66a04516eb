/*
 * Code-behind for a WPF user control that does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NaviewCore.Sensors.Views
{
    public partial class MountingDataView : UserControl
    {
        public MountingDataView()
        {
            InitializeComponent();
        }
    }
}
