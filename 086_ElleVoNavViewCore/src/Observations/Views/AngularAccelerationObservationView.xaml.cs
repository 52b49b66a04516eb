/*
 * Code-behind for the angular acceleration observation view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class AngularAccelerationObservationView : UserControl
    {
        public AngularAccelerationObservationView()
        {
            InitializeComponent();
        }
    }
}
