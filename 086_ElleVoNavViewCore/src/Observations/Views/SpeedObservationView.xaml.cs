/*
 * WPF code-behind for SpeedObservationView; the constructor only loads its XAML-defined content
 * and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class SpeedObservationView : UserControl
    {
        public SpeedObservationView()
        {
            InitializeComponent();
        }
    }
}
