using System.Windows.Controls;

namespace ElleVo.IO.TotalStation.Views
{
    public partial class ConfigureLeverArmView : UserControl
    {
        public ConfigureLeverArmView()
        {
            InitializeComponent();
        }
    }
}
