/*
 * Code-behind for the angular velocity view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class AngularVelocityObservationView : UserControl
    {
        public AngularVelocityObservationView()
        {
            InitializeComponent();
        }
    }
}
