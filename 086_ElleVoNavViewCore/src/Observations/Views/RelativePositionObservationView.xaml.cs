/*
 * WPF code-behind for RelativePositionObservationView; the constructor only loads its XAML-defined
 * content, holding no logic beyond that.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class RelativePositionObservationView : UserControl
    {
        public RelativePositionObservationView()
        {
            InitializeComponent();
        }
    }
}
