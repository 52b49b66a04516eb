/*
 * Loads the remote point view markup through InitializeComponent, nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class RemotePointView : UserControl
    {
        public RemotePointView()
        {
            InitializeComponent();
        }
    }
}
