/*
 * Code-behind for a WPF user control; construction only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditElevationProviderView : UserControl
    {
        public EditElevationProviderView()
        {
            InitializeComponent();
        }
    }
}
