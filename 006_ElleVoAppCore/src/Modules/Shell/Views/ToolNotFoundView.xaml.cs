using System.Windows.Controls;

namespace ElleVo.AppCore.Modules.Shell.Views
{
    /// <summary>
    /// Shows why a saved tool could not be restored.
    /// </summary>
    public partial class ToolNotFoundView : UserControl
    {
        public ToolNotFoundView()
        {
            InitializeComponent();
        }
    }
}
