/*
 * Code-behind for a WPF user control; the constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.QcWidgets.Views
{
    public partial class BarChartWidgetToolView : UserControl
    {
        public BarChartWidgetToolView()
        {
            InitializeComponent();
        }
    }
}
