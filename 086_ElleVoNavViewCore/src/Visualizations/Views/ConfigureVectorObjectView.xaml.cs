/*
 * Code-behind for a user control; the layout comes from XAML, loaded in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Visualizations.Views
{
    public partial class ConfigureVectorObjectView : UserControl
    {
        public ConfigureVectorObjectView()
        {
            InitializeComponent();
        }
    }
}
