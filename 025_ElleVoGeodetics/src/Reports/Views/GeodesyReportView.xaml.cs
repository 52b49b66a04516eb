using System.Windows.Controls;

namespace ElleVo.Geodetics.Reports.Views
{
    public partial class GeodesyReportView : UserControl
    {
        public GeodesyReportView()
        {
            // Builds the controls declared in XAML; named elements are null until this returns.
            InitializeComponent();
        }
    }
}
