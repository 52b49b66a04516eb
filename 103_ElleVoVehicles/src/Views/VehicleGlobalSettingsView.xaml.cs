/*
 * WPF user control; its constructor only builds the layout from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Vehicles.Views
{
    public partial class VehicleGlobalSettingsView : UserControl
    {
        public VehicleGlobalSettingsView()
        {
            InitializeComponent();
        }
    }
}
