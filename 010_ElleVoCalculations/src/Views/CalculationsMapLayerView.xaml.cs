/*
 * Code-behind for a WPF user control that only loads its XAML at construction.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class CalculationsMapLayerView : UserControl
    {
        public CalculationsMapLayerView()
        {
            InitializeComponent();
        }
    }
}
