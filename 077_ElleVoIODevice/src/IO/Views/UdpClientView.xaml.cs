/*
 * WPF user control; all content is declared in XAML and loaded on construction.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public partial class UdpClientView : UserControl
    {
        public UdpClientView()
        {
            InitializeComponent();
        }
    }
}
