/*
 * ErrorView's code-behind only loads the control tree defined in markup.
 */
using System.Windows.Controls;

namespace ElleVo.AppCore.Modules.Shell.Views
{
    public partial class ErrorView : UserControl
    {
        public ErrorView()
        {
            InitializeComponent();
        }
    }
}
