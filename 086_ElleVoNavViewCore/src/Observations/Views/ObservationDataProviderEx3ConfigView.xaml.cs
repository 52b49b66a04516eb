/*
 * WPF code-behind for ObservationDataProviderEx3ConfigView; the constructor only loads its
 * XAML-defined content, with no other logic here.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class ObservationDataProviderEx3ConfigView : UserControl
    {
        public ObservationDataProviderEx3ConfigView()
        {
            InitializeComponent();
        }
    }
}
