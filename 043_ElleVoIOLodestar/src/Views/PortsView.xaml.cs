/*
 * Loads the ports view markup through InitializeComponent and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class PortsView : UserControl
    {
        public PortsView()
        {
            InitializeComponent();
        }
    }
}
