/*
 * Code-behind for the density observation view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class DensityObservationView : UserControl
    {
        public DensityObservationView()
        {
            InitializeComponent();
        }
    }
}
