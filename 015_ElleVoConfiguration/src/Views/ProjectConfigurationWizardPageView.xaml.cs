/*
 * User control with no behaviour of its own; its constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Configuration.Views
{
    public partial class ProjectConfigurationWizardPageView : UserControl
    {
        public ProjectConfigurationWizardPageView()
        {
            InitializeComponent();
        }
    }
}
