/*
 * Code-behind for a WPF user control whose constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditInterpolatedBodyStateCalcView : UserControl
    {
        public EditInterpolatedBodyStateCalcView()
        {
            InitializeComponent();
        }
    }
}
