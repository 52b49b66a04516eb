/*
 * Code-behind for a WPF user control; the constructor only calls InitializeComponent on its
 * markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class CalculationMapEntityLayerView : UserControl
    {
        public CalculationMapEntityLayerView()
        {
            InitializeComponent();
        }
    }
}
