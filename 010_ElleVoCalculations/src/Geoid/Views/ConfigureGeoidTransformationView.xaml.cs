/*
 * WPF user control whose constructor just calls InitializeComponent to load its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Geoid.Views
{
    public partial class ConfigureGeoidTransformationView : UserControl
    {
        public ConfigureGeoidTransformationView()
        {
            InitializeComponent();
        }
    }
}
