/*
 * WPF user control whose constructor builds the elements its XAML markup declares.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.Views
{
    public partial class ConfigureDeviceIoView : UserControl
    {
        public ConfigureDeviceIoView()
        {
            InitializeComponent();
        }
    }
}
