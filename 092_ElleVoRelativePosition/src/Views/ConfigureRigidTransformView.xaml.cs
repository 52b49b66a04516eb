/*
 * WPF user control code-behind; its constructor only builds the layout declared in the XAML file.
 */
using System.Windows.Controls;

namespace ElleVo.RelativePosition.Views
{
    public partial class ConfigureRigidTransformView : UserControl
    {
        public ConfigureRigidTransformView()
        {
            InitializeComponent();
        }
    }
}
