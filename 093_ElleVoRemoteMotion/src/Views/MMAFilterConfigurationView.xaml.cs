/*
 * Code-behind of a WPF user control; the constructor just loads its markup-defined element tree.
 */
using System.Windows.Controls;

namespace ElleVo.RemoteMotion.Views
{
    public partial class MMAFilterConfigurationView : UserControl
    {
        public MMAFilterConfigurationView()
        {
            InitializeComponent();
        }
    }
}
