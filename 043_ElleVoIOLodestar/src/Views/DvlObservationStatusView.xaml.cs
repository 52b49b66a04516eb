/*
 * Loads the markup of the DVL observation status view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Lodestar.Views
{
    public partial class DvlObservationStatusView : UserControl
    {
        public DvlObservationStatusView()
        {
            InitializeComponent();
        }
    }
}
