/*
 * Code-behind of QuerySchedulerServiceView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Views
{
    public partial class QuerySchedulerServiceView : UserControl
    {
        public QuerySchedulerServiceView()
        {
            InitializeComponent();
        }
    }
}
