/*
 * WPF code-behind whose constructor only loads the control's layout declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.LeastSquares.Views
{
    public partial class LeastSquaresCalcView : UserControl
    {
        public LeastSquaresCalcView()
        {
            InitializeComponent();
        }
    }
}
