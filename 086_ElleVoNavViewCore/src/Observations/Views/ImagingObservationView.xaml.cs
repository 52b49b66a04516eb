/*
 * Code-behind for the imaging observation view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class ImagingObservationView : UserControl
    {
        public ImagingObservationView()
        {
            InitializeComponent();
        }
    }
}
