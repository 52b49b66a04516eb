/*
 * WPF code-behind: the constructor loads this user control's XAML-defined content and nothing
 * more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Visualizations.Views
{
    public partial class ConfigureVisualObjectsView : UserControl
    {
        public ConfigureVisualObjectsView()
        {
            InitializeComponent();
        }
    }
}
