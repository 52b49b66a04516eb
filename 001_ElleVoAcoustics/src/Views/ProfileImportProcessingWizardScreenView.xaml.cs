/*
 * Code-behind for a WPF user control; the constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.Acoustics.Views
{
    public partial class ProfileImportProcessingWizardScreenView : UserControl
    {
        public ProfileImportProcessingWizardScreenView()
        {
            InitializeComponent();
        }
    }
}
