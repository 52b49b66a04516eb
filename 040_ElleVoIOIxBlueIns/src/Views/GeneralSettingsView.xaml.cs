using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class GeneralSettingsView : UserControl
    {
        public GeneralSettingsView()
        {
            InitializeComponent();
        }
    }
}
