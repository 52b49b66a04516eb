/*
 * Code-behind that builds the backgrounds list view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Backgrounds.Views
{
    public partial class ConfigureBackgroundsView : UserControl
    {
        public ConfigureBackgroundsView()
        {
            InitializeComponent();
        }
    }
}
