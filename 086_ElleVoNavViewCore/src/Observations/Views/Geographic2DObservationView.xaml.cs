/*
 * Code-behind for the 2D geographic position view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class Geographic2DObservationView : UserControl
    {
        public Geographic2DObservationView()
        {
            InitializeComponent();
        }
    }
}
