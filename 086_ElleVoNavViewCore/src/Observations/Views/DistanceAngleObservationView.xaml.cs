/*
 * Code-behind for the distance and angle view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class DistanceAngleObservationView : UserControl
    {
        public DistanceAngleObservationView()
        {
            InitializeComponent();
        }
    }
}
