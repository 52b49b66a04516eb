using System.Windows.Controls;

namespace ElleVo.IO.TrdiPD4.Views
{
    public partial class PresetSelectionWizardScreenView : UserControl
    {
        public PresetSelectionWizardScreenView()
        {
            InitializeComponent();
        }
    }
}
