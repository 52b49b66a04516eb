/*
 * WPF control with no logic here; its content is declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.LeastSquares.Views
{
    public partial class CalcStationView : UserControl
    {
        public CalcStationView()
        {
            InitializeComponent();
        }
    }
}
