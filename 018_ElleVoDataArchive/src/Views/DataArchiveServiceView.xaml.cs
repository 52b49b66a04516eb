/*
 * Code-behind of DataArchiveServiceView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Views
{
    public partial class DataArchiveServiceView : UserControl
    {
        public DataArchiveServiceView()
        {
            InitializeComponent();
        }
    }
}
