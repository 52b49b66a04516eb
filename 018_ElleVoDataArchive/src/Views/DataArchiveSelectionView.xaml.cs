/*
 * Code-behind of DataArchiveSelectionView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Views
{
    public partial class DataArchiveSelectionView : UserControl
    {
        public DataArchiveSelectionView()
        {
            InitializeComponent();
        }
    }
}
