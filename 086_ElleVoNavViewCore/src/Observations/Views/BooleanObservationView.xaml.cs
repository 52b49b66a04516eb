/*
 * Code-behind for the boolean observation view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class BooleanObservationView : UserControl
    {
        public BooleanObservationView()
        {
            InitializeComponent();
        }
    }
}
