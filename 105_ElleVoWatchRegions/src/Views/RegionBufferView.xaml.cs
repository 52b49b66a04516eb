/*
 * WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.WatchRegions.Views
{
    public partial class RegionBufferView : UserControl
    {
        public RegionBufferView()
        {
            InitializeComponent();
        }
    }
}
