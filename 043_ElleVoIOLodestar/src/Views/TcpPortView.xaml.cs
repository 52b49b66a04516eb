/*
 * Loads the TCP port view markup through InitializeComponent, nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class TcpPortView : UserControl
    {
        public TcpPortView()
        {
            InitializeComponent();
        }
    }
}
