/*
 * Code-behind for a WPF user control; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Usbl.Views
{
    public partial class ConfigureUsblCalculationView : UserControl
    {
        public ConfigureUsblCalculationView()
        {
            InitializeComponent();
        }
    }
}
