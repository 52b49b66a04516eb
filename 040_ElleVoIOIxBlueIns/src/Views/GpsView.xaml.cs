using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class GpsView : UserControl
    {
        public GpsView()
        {
            InitializeComponent();
        }
    }
}
