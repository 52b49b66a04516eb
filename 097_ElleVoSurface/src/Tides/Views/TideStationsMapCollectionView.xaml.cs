/*
 * WPF user control whose constructor only builds the content declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Surface.Tides.Views
{
    public partial class TideStationsMapCollectionView : UserControl
    {
        public TideStationsMapCollectionView()
        {
            InitializeComponent();
        }
    }
}
