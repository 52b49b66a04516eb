using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class PortConfigurationView : UserControl
    {
        public PortConfigurationView()
        {
            InitializeComponent();
        }
    }
}
