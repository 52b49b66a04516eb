/*
 * Loads the position observation status view markup; no other logic here.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class PositionObservationStatusView : UserControl
    {
        public PositionObservationStatusView()
        {
            InitializeComponent();
        }
    }
}
