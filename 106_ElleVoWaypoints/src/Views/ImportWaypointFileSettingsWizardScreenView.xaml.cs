/*
 * The wizard page's visual content, loaded from XAML when the control is constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Waypoints.Views
{
    public partial class ImportWaypointFileSettingsWizardScreenView : UserControl
    {
        public ImportWaypointFileSettingsWizardScreenView()
        {
            InitializeComponent();
        }
    }
}
