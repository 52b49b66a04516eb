using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class UsblBeaconView : UserControl
    {
        public UsblBeaconView()
        {
            InitializeComponent();
        }
    }
}
