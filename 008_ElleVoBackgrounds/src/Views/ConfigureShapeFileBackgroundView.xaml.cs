/*
 * Code-behind that builds the shape file background view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Backgrounds.Views
{
    public partial class ConfigureShapeFileBackgroundView : UserControl
    {
        public ConfigureShapeFileBackgroundView()
        {
            InitializeComponent();
        }
    }
}
