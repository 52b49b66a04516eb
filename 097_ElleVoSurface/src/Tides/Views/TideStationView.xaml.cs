/*
 * WPF user control; its constructor builds the layout from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Surface.Tides.Views
{
    public partial class TideStationView : UserControl
    {
        public TideStationView()
        {
            InitializeComponent();
        }
    }
}
