using System.Windows.Controls;

namespace ElleVo.IO.TotalStation.Views
{
    public partial class ConfigureS6View : UserControl
    {
        public ConfigureS6View()
        {
            InitializeComponent();
        }
    }
}
