/*
 * Code-behind of a WPF user control whose content comes entirely from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.Json.Views
{
    public partial class VesselReportConfigView : UserControl
    {
        public VesselReportConfigView()
        {
            InitializeComponent();
        }
    }
}
