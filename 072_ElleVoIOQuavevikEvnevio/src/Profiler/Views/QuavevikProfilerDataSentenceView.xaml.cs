using System.Windows.Controls;

namespace ElleVo.IO.QuavevikEvnevio.Profiler.Views
{
    public partial class QuavevikProfilerDataSentenceView : UserControl
    {
        public QuavevikProfilerDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
