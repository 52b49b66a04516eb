/*
 * WPF code-behind for TimeSpanObservationView; the constructor only loads its XAML-defined
 * content, holding no logic beyond that.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class TimeSpanObservationView : UserControl
    {
        public TimeSpanObservationView()
        {
            InitializeComponent();
        }
    }
}
