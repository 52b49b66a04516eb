/*
 * Code-behind of DatabaseWriteErrorView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Views
{
    public partial class DatabaseWriteErrorView : UserControl
    {
        public DatabaseWriteErrorView()
        {
            InitializeComponent();
        }
    }
}
