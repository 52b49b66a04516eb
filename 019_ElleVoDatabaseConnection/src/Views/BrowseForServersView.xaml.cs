/*
 * Code-behind of BrowseForServersView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DatabaseConnection.Views
{
    public partial class BrowseForServersView : UserControl
    {
        public BrowseForServersView()
        {
            InitializeComponent();
        }
    }
}
