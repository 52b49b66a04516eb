using System.Windows.Controls;

namespace ElleVo.AppCore.Modules.Shell.Views
{
    /// <summary>
    /// The shell's regions: the ribbon on top and the active workspace, whose docking manager holds
    /// the panes, below it.
    /// </summary>
    public partial class ShellView : UserControl
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}
