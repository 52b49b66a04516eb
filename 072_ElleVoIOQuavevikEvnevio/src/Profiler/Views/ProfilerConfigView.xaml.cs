using System.Windows.Controls;

namespace ElleVo.IO.QuavevikEvnevio.Profiler.Views
{
    /// <summary>
    /// Slot and mounting settings of one profiler head; DataContext is a ProfilerConfigViewModel.
    /// </summary>
    public partial class ProfilerConfigView : UserControl
    {
        public ProfilerConfigView()
        {
            InitializeComponent();
        }
    }
}
