/*
 * WPF code-behind for UsblObservationView; the constructor only loads its XAML-defined content and
 * nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class UsblObservationView : UserControl
    {
        public UsblObservationView()
        {
            InitializeComponent();
        }
    }
}
