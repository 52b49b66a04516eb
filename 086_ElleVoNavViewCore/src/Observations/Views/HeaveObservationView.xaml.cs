/*
 * Code-behind for the heave observation view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class HeaveObservationView : UserControl
    {
        public HeaveObservationView()
        {
            InitializeComponent();
        }
    }
}
