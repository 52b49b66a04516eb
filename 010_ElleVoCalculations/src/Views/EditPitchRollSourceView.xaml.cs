/*
 * WPF user control code-behind that just runs InitializeComponent when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditPitchRollSourceView : UserControl
    {
        public EditPitchRollSourceView()
        {
            InitializeComponent();
        }
    }
}
