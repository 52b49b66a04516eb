/*
 * Code-behind of SelectDbsView; it only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Views
{
    public partial class SelectDbsView : UserControl
    {
        public SelectDbsView()
        {
            InitializeComponent();
        }
    }
}
