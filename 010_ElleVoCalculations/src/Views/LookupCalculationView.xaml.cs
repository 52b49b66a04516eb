/*
 * WPF user control code-behind; the constructor just calls InitializeComponent on the markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class LookupCalculationView : UserControl
    {
        public LookupCalculationView()
        {
            InitializeComponent();
        }
    }
}
