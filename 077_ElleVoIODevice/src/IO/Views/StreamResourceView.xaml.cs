/*
 * WPF user control whose whole look and content come from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public partial class StreamResourceView : UserControl
    {
        public StreamResourceView()
        {
            InitializeComponent();
        }
    }
}
