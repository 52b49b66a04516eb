/*
 * WPF user control whose constructor just calls InitializeComponent to load its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Reports.Views
{
    public partial class CalculationsReportView : UserControl
    {
        public CalculationsReportView()
        {
            InitializeComponent();
        }
    }
}
