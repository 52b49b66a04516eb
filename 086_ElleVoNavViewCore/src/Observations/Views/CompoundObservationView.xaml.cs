/*
 * Code-behind for the compound observation view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class CompoundObservationView : UserControl
    {
        public CompoundObservationView()
        {
            InitializeComponent();
        }
    }
}
