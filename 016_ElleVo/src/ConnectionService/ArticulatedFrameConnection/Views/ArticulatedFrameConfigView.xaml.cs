/*
 * User control with no behaviour of its own; its constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Views
{
    public partial class ArticulatedFrameConfigView : UserControl
    {
        public ArticulatedFrameConfigView()
        {
            InitializeComponent();
        }
    }
}
