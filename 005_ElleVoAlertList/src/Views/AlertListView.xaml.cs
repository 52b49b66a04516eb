using System.Windows.Controls;

namespace ElleVo.AlertList.Views
{
    /// <summary>
    /// The alert list tool: the alerts with their times, and the acknowledge and clear buttons.
    /// </summary>
    public partial class AlertListView : UserControl
    {
        public AlertListView()
        {
            InitializeComponent();
        }
    }
}
