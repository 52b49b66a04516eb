/*
 * Code-behind of QueryView; it only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class QueryView : UserControl
    {
        public QueryView()
        {
            InitializeComponent();
        }
    }
}
