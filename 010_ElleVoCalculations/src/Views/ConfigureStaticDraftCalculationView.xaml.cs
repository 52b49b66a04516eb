/*
 * WPF user control code-behind; its constructor does nothing beyond loading the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class ConfigureStaticDraftCalculationView : UserControl
    {
        public ConfigureStaticDraftCalculationView()
        {
            InitializeComponent();
        }
    }
}
