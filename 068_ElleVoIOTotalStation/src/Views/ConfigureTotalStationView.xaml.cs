using System.Windows.Controls;

namespace ElleVo.IO.TotalStation.Views
{
    public partial class ConfigureTotalStationView : UserControl
    {
        public ConfigureTotalStationView()
        {
            InitializeComponent();
        }
    }
}
