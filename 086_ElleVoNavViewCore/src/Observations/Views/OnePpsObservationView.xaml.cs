/*
 * WPF code-behind for OnePpsObservationView; the constructor only loads its XAML-defined content
 * and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class OnePpsObservationView : UserControl
    {
        public OnePpsObservationView()
        {
            InitializeComponent();
        }
    }
}
