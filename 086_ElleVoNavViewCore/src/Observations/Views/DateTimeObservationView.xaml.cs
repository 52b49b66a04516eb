/*
 * Code-behind for the date and time view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class DateTimeObservationView : UserControl
    {
        public DateTimeObservationView()
        {
            InitializeComponent();
        }
    }
}
