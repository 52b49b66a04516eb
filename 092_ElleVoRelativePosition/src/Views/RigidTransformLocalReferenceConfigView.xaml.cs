/*
 * Code-behind for a WPF user control whose constructor does nothing but load its XAML-defined
 * element tree.
 */
using System.Windows.Controls;

namespace ElleVo.RelativePosition.Views
{
    public partial class RigidTransformLocalReferenceConfigView : UserControl
    {
        public RigidTransformLocalReferenceConfigView()
        {
            InitializeComponent();
        }
    }
}
