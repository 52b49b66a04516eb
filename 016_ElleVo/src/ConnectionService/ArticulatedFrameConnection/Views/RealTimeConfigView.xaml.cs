/*
 * User control whose constructor only loads its XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Views
{
    public partial class RealTimeConfigView : UserControl
    {
        public RealTimeConfigView()
        {
            InitializeComponent();
        }
    }
}
