/*
 * Code-behind of a WPF user control; construction only calls InitializeComponent to load the XAML
 * layout.
 */
using System.Windows.Controls;

namespace ElleVo.RelativePosition.Views
{
    public partial class RigidTransformLocalStatusView : UserControl
    {
        public RigidTransformLocalStatusView()
        {
            InitializeComponent();
        }
    }
}
