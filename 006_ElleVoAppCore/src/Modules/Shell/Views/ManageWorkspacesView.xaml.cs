/*
 * Code-behind holding nothing but the constructor that loads this control's XAML.
 */
using System.Windows.Controls;

namespace ElleVo.AppCore.Modules.Shell.Views
{
    public partial class ManageWorkspacesView : UserControl
    {
        public ManageWorkspacesView()
        {
            InitializeComponent();
        }
    }
}
