/*
 * WPF user control whose constructor only loads the layout declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public partial class AsciiDataTransportView : UserControl
    {
        public AsciiDataTransportView()
        {
            InitializeComponent();
        }
    }
}
