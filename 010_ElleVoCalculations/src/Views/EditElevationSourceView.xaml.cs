/*
 * WPF user control code-behind whose constructor only loads the markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditElevationSourceView : UserControl
    {
        public EditElevationSourceView()
        {
            InitializeComponent();
        }
    }
}
