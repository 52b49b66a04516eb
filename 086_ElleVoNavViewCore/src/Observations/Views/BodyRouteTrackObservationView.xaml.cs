/*
 * Code-behind for the body route track view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class BodyRouteTrackObservationView : UserControl
    {
        public BodyRouteTrackObservationView()
        {
            InitializeComponent();
        }
    }
}
