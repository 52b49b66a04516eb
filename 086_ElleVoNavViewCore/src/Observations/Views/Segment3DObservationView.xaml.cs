/*
 * WPF code-behind for Segment3DObservationView; the constructor only loads its XAML-defined
 * content, holding no logic beyond that.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class Segment3DObservationView : UserControl
    {
        public Segment3DObservationView()
        {
            InitializeComponent();
        }
    }
}
