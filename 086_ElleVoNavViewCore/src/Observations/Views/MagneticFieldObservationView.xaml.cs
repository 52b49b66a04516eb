/*
 * Code-behind for the magnetic field view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class MagneticFieldObservationView : UserControl
    {
        public MagneticFieldObservationView()
        {
            InitializeComponent();
        }
    }
}
