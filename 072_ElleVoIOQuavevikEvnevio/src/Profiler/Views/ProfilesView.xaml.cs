using System.Windows.Controls;

namespace ElleVo.IO.QuavevikEvnevio.Profiler.Views
{
    public partial class ProfilesView : UserControl
    {
        public ProfilesView()
        {
            InitializeComponent();
        }
    }
}
