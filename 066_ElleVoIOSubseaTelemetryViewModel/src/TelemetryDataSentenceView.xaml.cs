using System.Windows.Controls;

namespace ElleVo.IO.SubseaTelemetry.Views
{
    public partial class TelemetryDataSentenceView : UserControl
    {
        public TelemetryDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
