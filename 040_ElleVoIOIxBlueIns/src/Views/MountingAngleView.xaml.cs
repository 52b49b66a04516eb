using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class MountingAngleView : UserControl
    {
        public MountingAngleView()
        {
            InitializeComponent();
        }
    }
}
