/*
 * Code-behind for the conductivity observation view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class ConductivityObservationView : UserControl
    {
        public ConductivityObservationView()
        {
            InitializeComponent();
        }
    }
}
