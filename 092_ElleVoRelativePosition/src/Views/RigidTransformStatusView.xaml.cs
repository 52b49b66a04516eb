/*
 * Code-behind for a WPF user control; the constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.RelativePosition.Views
{
    public partial class RigidTransformStatusView : UserControl
    {
        public RigidTransformStatusView()
        {
            InitializeComponent();
        }
    }
}
