/*
 * WPF user control code-behind whose constructor just builds the element tree declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.RelativePosition.Views
{
    public partial class RigidTransformReferenceConfigView : UserControl
    {
        public RigidTransformReferenceConfigView()
        {
            InitializeComponent();
        }
    }
}
