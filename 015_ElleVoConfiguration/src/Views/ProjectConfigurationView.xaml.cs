/*
 * User control whose constructor only loads its XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Configuration.Views
{
    public partial class ProjectConfigurationView : UserControl
    {
        public ProjectConfigurationView()
        {
            InitializeComponent();
        }
    }
}
