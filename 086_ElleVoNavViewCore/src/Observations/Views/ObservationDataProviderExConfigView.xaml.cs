/*
 * WPF code-behind for ObservationDataProviderExConfigView; the constructor only loads its
 * XAML-defined content, with no other logic here.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class ObservationDataProviderExConfigView : UserControl
    {
        public ObservationDataProviderExConfigView()
        {
            InitializeComponent();
        }
    }
}
