/*
 * Code-behind for the double observation view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class DoubleObservationView : UserControl
    {
        public DoubleObservationView()
        {
            InitializeComponent();
        }
    }
}
