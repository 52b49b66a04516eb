/*
 * Loads the markup of the pressure depth observation status view, with no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class PressureDepthObservationStatusView : UserControl
    {
        public PressureDepthObservationStatusView()
        {
            InitializeComponent();
        }
    }
}
