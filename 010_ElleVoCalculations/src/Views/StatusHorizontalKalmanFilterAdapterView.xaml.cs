/*
 * WPF user control code-behind; construction only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusHorizontalKalmanFilterAdapterView : UserControl
    {
        public StatusHorizontalKalmanFilterAdapterView()
        {
            InitializeComponent();
        }
    }
}
