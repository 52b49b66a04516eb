/*
 * Code-behind of DataQueryView; it only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Views
{
    public partial class DataQueryView : UserControl
    {
        public DataQueryView()
        {
            InitializeComponent();
        }
    }
}
