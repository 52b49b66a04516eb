/*
 * WPF code-behind for ObservationDataProviderEx2ConfigView; the constructor only loads its
 * XAML-defined content, with no other logic here.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class ObservationDataProviderEx2ConfigView : UserControl
    {
        public ObservationDataProviderEx2ConfigView()
        {
            InitializeComponent();
        }
    }
}
