/*
 * WPF code-behind for SurgeSwayObservationView; the constructor only loads its XAML-defined
 * content, holding no logic beyond that.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class SurgeSwayObservationView : UserControl
    {
        public SurgeSwayObservationView()
        {
            InitializeComponent();
        }
    }
}
