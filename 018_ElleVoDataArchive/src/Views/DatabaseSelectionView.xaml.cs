/*
 * Code-behind of DatabaseSelectionView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Views
{
    public partial class DatabaseSelectionView : UserControl
    {
        public DatabaseSelectionView()
        {
            InitializeComponent();
        }
    }
}
