/*
 * A WPF user control whose constructor only builds the layout declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public partial class TwoWayAsciiDataTransportView : UserControl
    {
        public TwoWayAsciiDataTransportView()
        {
            InitializeComponent();
        }
    }
}
