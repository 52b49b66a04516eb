/*
 * User control whose constructor only loads its XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Configuration.Views
{
    public partial class ProjectNameWizardPageView : UserControl
    {
        public ProjectNameWizardPageView()
        {
            InitializeComponent();
        }
    }
}
