using System.Windows.Controls;

namespace ElleVo.IO.TrdiPD4.Views
{
    public partial class BasicConfigWizardScreenView : UserControl
    {
        public BasicConfigWizardScreenView()
        {
            InitializeComponent();
        }
    }
}
