/*
 * WPF code-behind for YawObservationView; the constructor only loads its XAML-defined content and
 * nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class YawObservationView : UserControl
    {
        public YawObservationView()
        {
            InitializeComponent();
        }
    }
}
