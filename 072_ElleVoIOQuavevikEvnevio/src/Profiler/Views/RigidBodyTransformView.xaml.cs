using System.Windows.Controls;

namespace ElleVo.IO.QuavevikEvnevio.Profiler.Views
{
    public partial class RigidBodyTransformView : UserControl
    {
        public RigidBodyTransformView()
        {
            InitializeComponent();
        }
    }
}
