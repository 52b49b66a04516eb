/*
 * Code-behind for a WPF user control; the constructor only loads the XAML markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class ConfigureHeadingFromPositionsCalculationView : UserControl
    {
        public ConfigureHeadingFromPositionsCalculationView()
        {
            InitializeComponent();
        }
    }
}
