/*
 * WPF code-behind for NmeaZdaView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaZdaView : UserControl
    {
        public NmeaZdaView()
        {
            InitializeComponent();
        }
    }
}
