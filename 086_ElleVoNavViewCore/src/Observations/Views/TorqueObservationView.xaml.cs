/*
 * WPF code-behind for TorqueObservationView; the constructor only loads its XAML-defined content
 * and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class TorqueObservationView : UserControl
    {
        public TorqueObservationView()
        {
            InitializeComponent();
        }
    }
}
