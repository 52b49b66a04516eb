/*
 * WPF code-behind for PitchRollObservationView; the constructor only loads its XAML-defined
 * content, holding no logic beyond that.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class PitchRollObservationView : UserControl
    {
        public PitchRollObservationView()
        {
            InitializeComponent();
        }
    }
}
