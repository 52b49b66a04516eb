/*
 * WPF code-behind for NmeaGgaView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaGgaView : UserControl
    {
        public NmeaGgaView()
        {
            InitializeComponent();
        }
    }
}
