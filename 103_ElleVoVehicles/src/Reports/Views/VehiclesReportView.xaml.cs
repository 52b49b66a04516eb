/*
 * Code-behind for a WPF control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Vehicles.Reports.Views
{
    public partial class VehiclesReportView : UserControl
    {
        public VehiclesReportView()
        {
            InitializeComponent();
        }
    }
}
