/*
 * WPF code-behind for TemperatureObservationView; the constructor only loads its XAML-defined
 * content, holding no logic beyond that.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class TemperatureObservationView : UserControl
    {
        public TemperatureObservationView()
        {
            InitializeComponent();
        }
    }
}
