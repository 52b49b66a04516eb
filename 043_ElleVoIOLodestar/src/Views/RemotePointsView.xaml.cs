/*
 * Loads the remote points list markup through InitializeComponent, nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class RemotePointsView : UserControl
    {
        public RemotePointsView()
        {
            InitializeComponent();
        }
    }
}
