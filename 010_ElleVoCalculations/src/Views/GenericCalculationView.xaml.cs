/*
 * Code-behind for a WPF user control that only loads its XAML at construction.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class GenericCalculationView : UserControl
    {
        public GenericCalculationView()
        {
            InitializeComponent();
        }
    }
}
