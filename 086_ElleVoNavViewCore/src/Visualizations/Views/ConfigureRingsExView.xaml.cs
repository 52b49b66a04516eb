/*
 * Code-behind only: the constructor builds this user control from its XAML definition.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Visualizations.Views
{
    public partial class ConfigureRingsExView : UserControl
    {
        public ConfigureRingsExView()
        {
            InitializeComponent();
        }
    }
}
