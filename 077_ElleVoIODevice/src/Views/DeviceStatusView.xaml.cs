/*
 * WPF user control; InitializeComponent creates everything declared in its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.Views
{
    public partial class DeviceStatusView : UserControl
    {
        public DeviceStatusView()
        {
            InitializeComponent();
        }
    }
}
