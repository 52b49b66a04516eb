/*
 * A WPF user control whose constructor builds the elements declared in its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public partial class RemoteSerialPortView : UserControl
    {
        public RemoteSerialPortView()
        {
            InitializeComponent();
        }
    }
}
