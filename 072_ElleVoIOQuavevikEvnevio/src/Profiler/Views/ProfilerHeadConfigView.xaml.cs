using System.Windows.Controls;

namespace ElleVo.IO.QuavevikEvnevio.Profiler.Views
{
    public partial class ProfilerHeadConfigView : UserControl
    {
        public ProfilerHeadConfigView()
        {
            InitializeComponent();
        }
    }
}
