/*
 * WPF user control; its constructor does nothing but load its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.WatchRegions.Views
{
    public partial class WatchGroupHighlightEntityLayerView : UserControl
    {
        public WatchGroupHighlightEntityLayerView()
        {
            InitializeComponent();
        }
    }
}
