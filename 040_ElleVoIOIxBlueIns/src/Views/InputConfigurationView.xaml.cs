using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class InputConfigurationView : UserControl
    {
        public InputConfigurationView()
        {
            InitializeComponent();
        }
    }
}
