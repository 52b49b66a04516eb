/*
 * WPF user control; its constructor only builds the layout from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Vehicles.Views
{
    public partial class ConfigureVehicleView : UserControl
    {
        public ConfigureVehicleView()
        {
            InitializeComponent();
        }
    }
}
