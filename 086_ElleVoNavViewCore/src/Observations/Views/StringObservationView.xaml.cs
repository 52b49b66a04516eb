/*
 * WPF code-behind for StringObservationView; the constructor only loads its XAML-defined content
 * and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class StringObservationView : UserControl
    {
        public StringObservationView()
        {
            InitializeComponent();
        }
    }
}
