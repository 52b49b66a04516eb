/*
 * A WPF user control; its constructor only builds the XAML-declared elements.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public partial class TcpClientView : UserControl
    {
        public TcpClientView()
        {
            InitializeComponent();
        }
    }
}
