/*
 * WPF user control; InitializeComponent builds everything the XAML markup declares.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public partial class SerialPortView : UserControl
    {
        public SerialPortView()
        {
            InitializeComponent();
        }
    }
}
