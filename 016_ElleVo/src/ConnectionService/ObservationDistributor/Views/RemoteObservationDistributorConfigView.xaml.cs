/*
 * User control with no behaviour of its own; its constructor only loads its XAML markup via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.ConnectionService.ObservationDistributor.Views
{
    public partial class RemoteObservationDistributorConfigView : UserControl
    {
        public RemoteObservationDistributorConfigView()
        {
            InitializeComponent();
        }
    }
}
