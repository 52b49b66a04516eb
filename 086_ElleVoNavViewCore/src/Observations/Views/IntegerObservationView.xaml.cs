/*
 * Code-behind for the integer observation view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class IntegerObservationView : UserControl
    {
        public IntegerObservationView()
        {
            InitializeComponent();
        }
    }
}
