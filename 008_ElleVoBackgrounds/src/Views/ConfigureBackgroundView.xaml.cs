/*
 * Code-behind that builds the background settings view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Backgrounds.Views
{
    public partial class ConfigureBackgroundView : UserControl
    {
        public ConfigureBackgroundView()
        {
            InitializeComponent();
        }
    }
}
