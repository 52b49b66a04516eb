/*
 * WPF code-behind for NmeaGsaView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaGsaView : UserControl
    {
        public NmeaGsaView()
        {
            InitializeComponent();
        }
    }
}
