/*
 * WPF code-behind for Projected2DObservationView; the constructor only loads its XAML-defined
 * content, holding no logic beyond that.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class Projected2DObservationView : UserControl
    {
        public Projected2DObservationView()
        {
            InitializeComponent();
        }
    }
}
