/*
 * Code-behind of a WPF user control; the constructor just calls InitializeComponent to build its
 * markup layout.
 */
using System.Windows.Controls;

namespace ElleVo.RelativePosition.Views
{
    public partial class ConfigureRigidTransformLocalView : UserControl
    {
        public ConfigureRigidTransformLocalView()
        {
            InitializeComponent();
        }
    }
}
