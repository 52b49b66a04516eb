/*
 * Code-behind of DatabaseCollectionView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Views
{
    public partial class DatabaseCollectionView : UserControl
    {
        public DatabaseCollectionView()
        {
            InitializeComponent();
        }
    }
}
