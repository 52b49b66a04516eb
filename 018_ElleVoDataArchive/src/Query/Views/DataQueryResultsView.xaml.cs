/*
 * Code-behind of DataQueryResultsView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Views
{
    public partial class DataQueryResultsView : UserControl
    {
        public DataQueryResultsView()
        {
            InitializeComponent();
        }
    }
}
