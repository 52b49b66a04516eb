/*
 * Code-behind for the ADCP profile section view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class AdcpProfileSectionObservationView : UserControl
    {
        public AdcpProfileSectionObservationView()
        {
            InitializeComponent();
        }
    }
}
