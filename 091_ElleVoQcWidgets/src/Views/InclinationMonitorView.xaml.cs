using System.Windows.Controls;

namespace ElleVo.QcWidgets.Views
{
    /// <summary>
    /// Pane of the inclination monitor: the command bar and the pitch, roll and tilt readouts. The
    /// view model captures this control as the report's picture.
    /// </summary>
    public partial class InclinationMonitorView : UserControl
    {
        public InclinationMonitorView()
        {
            InitializeComponent();
        }
    }
}
