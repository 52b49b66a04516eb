/*
 * Code-behind for the force observation view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class ForceObservationView : UserControl
    {
        public ForceObservationView()
        {
            InitializeComponent();
        }
    }
}
