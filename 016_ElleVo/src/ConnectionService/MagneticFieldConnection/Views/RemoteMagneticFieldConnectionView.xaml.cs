/*
 * User control with no behaviour of its own; its constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Views
{
    public partial class RemoteMagneticFieldConnectionView : UserControl
    {
        public RemoteMagneticFieldConnectionView()
        {
            InitializeComponent();
        }
    }
}
