/*
 * WPF user control; its constructor loads the layout from the paired XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Surface.SqlSurface.Views
{
    public partial class ContourMapCollectionView : UserControl
    {
        public ContourMapCollectionView()
        {
            InitializeComponent();
        }
    }
}
