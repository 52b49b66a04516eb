/*
 * Code-behind of a WPF user control whose constructor just loads its XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableInput.Views
{
    public partial class ConfigureCustomTelegramStrategyView : UserControl
    {
        public ConfigureCustomTelegramStrategyView()
        {
            InitializeComponent();
        }
    }
}
