using System.Windows.Controls;

namespace ElleVo.IO.TrdiPD4.Views
{
    public partial class WorkhorseActionWizardScreenView : UserControl
    {
        public WorkhorseActionWizardScreenView()
        {
            InitializeComponent();
        }
    }
}
