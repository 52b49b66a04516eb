/*
 * A WPF user control that only loads its XAML layout when it is constructed.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public partial class WebSocketClientView : UserControl
    {
        public WebSocketClientView()
        {
            InitializeComponent();
        }
    }
}
