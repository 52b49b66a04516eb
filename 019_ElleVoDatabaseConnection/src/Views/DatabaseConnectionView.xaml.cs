/*
 * Code-behind of DatabaseConnectionView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DatabaseConnection.Views
{
    public partial class DatabaseConnectionView : UserControl
    {
        public DatabaseConnectionView()
        {
            InitializeComponent();
        }
    }
}
