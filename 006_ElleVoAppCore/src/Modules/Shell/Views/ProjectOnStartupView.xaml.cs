/*
 * Plain WPF code-behind whose constructor applies the control's compiled XAML.
 */
using System.Windows.Controls;

namespace ElleVo.AppCore.Modules.Shell.Views
{
    public partial class ProjectOnStartupView : UserControl
    {
        public ProjectOnStartupView()
        {
            InitializeComponent();
        }
    }
}
