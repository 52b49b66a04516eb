/*
 * User control code-behind whose constructor only calls InitializeComponent to load its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Visualizations.Views
{
    public partial class ConfigureVisualObjectView : UserControl
    {
        public ConfigureVisualObjectView()
        {
            InitializeComponent();
        }
    }
}
