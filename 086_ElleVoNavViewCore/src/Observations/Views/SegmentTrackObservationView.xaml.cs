/*
 * WPF code-behind for SegmentTrackObservationView; the constructor only loads its XAML-defined
 * content, holding no logic beyond that.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class SegmentTrackObservationView : UserControl
    {
        public SegmentTrackObservationView()
        {
            InitializeComponent();
        }
    }
}
