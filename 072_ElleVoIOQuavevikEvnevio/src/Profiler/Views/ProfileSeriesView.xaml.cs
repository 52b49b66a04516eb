using System.Windows.Controls;

namespace ElleVo.IO.QuavevikEvnevio.Profiler.Views
{
    public partial class ProfileSeriesView : UserControl
    {
        public ProfileSeriesView()
        {
            InitializeComponent();
        }
    }
}
