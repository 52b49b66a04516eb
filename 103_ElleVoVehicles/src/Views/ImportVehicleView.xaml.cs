/*
 * WPF user control whose constructor only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.Vehicles.Views
{
    public partial class ImportVehicleView : UserControl
    {
        public ImportVehicleView()
        {
            InitializeComponent();
        }
    }
}
