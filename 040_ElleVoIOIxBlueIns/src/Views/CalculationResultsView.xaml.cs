/*
 * Builds the calculation results control from its XAML and adds nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class CalculationResultsView : UserControl
    {
        public CalculationResultsView()
        {
            InitializeComponent();
        }
    }
}
