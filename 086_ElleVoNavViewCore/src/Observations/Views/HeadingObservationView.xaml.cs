/*
 * Code-behind for the heading observation view; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class HeadingObservationView : UserControl
    {
        public HeadingObservationView()
        {
            InitializeComponent();
        }
    }
}
