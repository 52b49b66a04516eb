/*
 * Code-behind of UsblExportView; it only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Views
{
    public partial class UsblExportView : UserControl
    {
        public UsblExportView()
        {
            InitializeComponent();
        }
    }
}
