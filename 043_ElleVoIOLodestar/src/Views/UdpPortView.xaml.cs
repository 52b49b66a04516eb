/*
 * Loads the UDP port view markup through InitializeComponent, nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class UdpPortView : UserControl
    {
        public UdpPortView()
        {
            InitializeComponent();
        }
    }
}
