/*
 * Code-behind for a WPF user control; construction only calls InitializeComponent to load the
 * markup defined in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusCurrentProfileLoggingCalculationView : UserControl
    {
        public StatusCurrentProfileLoggingCalculationView()
        {
            InitializeComponent();
        }
    }
}
