/*
 * WPF code-behind for NmeaThsView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaThsView : UserControl
    {
        public NmeaThsView()
        {
            InitializeComponent();
        }
    }
}
