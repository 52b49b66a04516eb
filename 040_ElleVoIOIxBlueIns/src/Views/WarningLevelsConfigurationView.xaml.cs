using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class WarningLevelsConfigurationView : UserControl
    {
        public WarningLevelsConfigurationView()
        {
            InitializeComponent();
        }
    }
}
