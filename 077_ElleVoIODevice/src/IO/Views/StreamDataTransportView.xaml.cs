/*
 * A WPF user control that holds no logic beyond loading its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public partial class StreamDataTransportView : UserControl
    {
        public StreamDataTransportView()
        {
            InitializeComponent();
        }
    }
}
