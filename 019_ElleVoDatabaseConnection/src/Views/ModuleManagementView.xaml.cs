/*
 * Code-behind of ModuleManagementView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DatabaseConnection.Views
{
    public partial class ModuleManagementView : UserControl
    {
        public ModuleManagementView()
        {
            InitializeComponent();
        }
    }
}
