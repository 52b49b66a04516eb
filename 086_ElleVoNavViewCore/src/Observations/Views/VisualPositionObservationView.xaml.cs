/*
 * WPF code-behind for VisualPositionObservationView; the constructor only loads its XAML-defined
 * content, holding no logic beyond that.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class VisualPositionObservationView : UserControl
    {
        public VisualPositionObservationView()
        {
            InitializeComponent();
        }
    }
}
