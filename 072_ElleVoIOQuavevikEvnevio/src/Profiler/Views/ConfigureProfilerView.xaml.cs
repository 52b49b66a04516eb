using System.Windows.Controls;

namespace ElleVo.IO.QuavevikEvnevio.Profiler.Views
{
    public partial class ConfigureProfilerView : UserControl
    {
        public ConfigureProfilerView()
        {
            InitializeComponent();
        }
    }
}
