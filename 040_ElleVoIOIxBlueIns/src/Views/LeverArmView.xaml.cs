using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class LeverArmView : UserControl
    {
        public LeverArmView()
        {
            InitializeComponent();
        }
    }
}
