/*
 * Code-behind of DatabaseModuleView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DatabaseConnection.Views
{
    public partial class DatabaseModuleView : UserControl
    {
        public DatabaseModuleView()
        {
            InitializeComponent();
        }
    }
}
