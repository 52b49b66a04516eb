/*
 * Code-behind for the linear velocity view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class LinearVelocityObservationView : UserControl
    {
        public LinearVelocityObservationView()
        {
            InitializeComponent();
        }
    }
}
