/*
 * WPF user control code-behind whose constructor only loads the element tree declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.RelativePosition.Views
{
    public partial class ConfigureRelativePositionStaticView : UserControl
    {
        public ConfigureRelativePositionStaticView()
        {
            InitializeComponent();
        }
    }
}
