/*
 * Code-behind of the AutoTrack settings dialog view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Schilling.Views
{
    public partial class ConfigureAutoTrackView : UserControl
    {
        public ConfigureAutoTrackView()
        {
            InitializeComponent();
        }
    }
}
