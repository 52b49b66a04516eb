/*
 * Code-behind for the linear acceleration view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class LinearAccelerationObservationView : UserControl
    {
        public LinearAccelerationObservationView()
        {
            InitializeComponent();
        }
    }
}
