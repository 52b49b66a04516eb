/*
 * Code-behind for the elevation observation view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class ElevationObservationView : UserControl
    {
        public ElevationObservationView()
        {
            InitializeComponent();
        }
    }
}
