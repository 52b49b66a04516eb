/*
 * WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.Vehicles.Views
{
    public partial class VehicleStatusView : UserControl
    {
        public VehicleStatusView()
        {
            InitializeComponent();
        }
    }
}
