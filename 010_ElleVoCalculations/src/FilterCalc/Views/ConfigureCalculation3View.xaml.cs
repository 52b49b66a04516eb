/*
 * WPF user control whose constructor loads the layout declared in the paired XAML file.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.FilterCalc.Views
{
    public partial class ConfigureCalculation3View : UserControl
    {
        public ConfigureCalculation3View()
        {
            InitializeComponent();
        }
    }
}
