/*
 * Code-behind of DataSourcesPageView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class DataSourcesPageView : UserControl
    {
        public DataSourcesPageView()
        {
            InitializeComponent();
        }
    }
}
