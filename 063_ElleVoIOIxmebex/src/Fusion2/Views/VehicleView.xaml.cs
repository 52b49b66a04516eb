using System.Windows.Controls;

namespace ElleVo.IO.Ixmebex.Fusion2.Views
{
    public partial class VehicleView : UserControl
    {
        public VehicleView()
        {
            InitializeComponent();
        }
    }
}
