/*
 * Code-behind for the angle observation view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class AngleObservationView : UserControl
    {
        public AngleObservationView()
        {
            InitializeComponent();
        }
    }
}
