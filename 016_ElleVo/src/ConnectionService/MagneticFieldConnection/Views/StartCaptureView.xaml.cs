/*
 * User control whose constructor only loads its XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.ConnectionService.MagneticFieldConnection.Views
{
    public partial class StartCaptureView : UserControl
    {
        public StartCaptureView()
        {
            InitializeComponent();
        }
    }
}
