/*
 * WPF user control; its constructor only builds the layout from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.WatchRegions.Views
{
    public partial class ExclusionZoneConfigView : UserControl
    {
        public ExclusionZoneConfigView()
        {
            InitializeComponent();
        }
    }
}
