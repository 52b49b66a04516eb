/*
 * Code-behind for the lever arm observation view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class LeverArmObservationView : UserControl
    {
        public LeverArmObservationView()
        {
            InitializeComponent();
        }
    }
}
