/*
 * Code-behind for the distance observation view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class DistanceObservationView : UserControl
    {
        public DistanceObservationView()
        {
            InitializeComponent();
        }
    }
}
