/*
 * WPF user control with no code beyond loading the XAML that defines it.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public partial class TcpServerView : UserControl
    {
        public TcpServerView()
        {
            InitializeComponent();
        }
    }
}
