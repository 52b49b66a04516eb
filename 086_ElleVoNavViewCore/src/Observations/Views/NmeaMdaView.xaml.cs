/*
 * WPF code-behind for NmeaMdaView; the constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class NmeaMdaView : UserControl
    {
        public NmeaMdaView()
        {
            InitializeComponent();
        }
    }
}
