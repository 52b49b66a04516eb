/*
 * Code-behind for a WPF user control whose constructor just loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Visualizations.Views
{
    public partial class ConfigureRasterObjectView : UserControl
    {
        public ConfigureRasterObjectView()
        {
            InitializeComponent();
        }
    }
}
