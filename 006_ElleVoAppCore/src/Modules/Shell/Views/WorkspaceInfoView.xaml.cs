/*
 * Code-behind for a user control whose constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.AppCore.Modules.Shell.Views
{
    public partial class WorkspaceInfoView : UserControl
    {
        public WorkspaceInfoView()
        {
            InitializeComponent();
        }
    }
}
