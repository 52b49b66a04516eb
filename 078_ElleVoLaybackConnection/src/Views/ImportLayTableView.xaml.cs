/*
 * Code-behind for a WPF control; the constructor only loads the layout declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.LaybackConnection.Views
{
    public partial class ImportLayTableView : UserControl
    {
        public ImportLayTableView()
        {
            InitializeComponent();
        }
    }
}
