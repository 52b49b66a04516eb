/*
 * WPF user control code-behind; its constructor does nothing but call InitializeComponent on the
 * markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditKalmanFilterCalculationAdapterView : UserControl
    {
        public EditKalmanFilterCalculationAdapterView()
        {
            InitializeComponent();
        }
    }
}
