/*
 * WPF user control with no code beyond loading its XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.IODevice.IO.Views
{
    public partial class IPEndPointView : UserControl
    {
        public IPEndPointView()
        {
            InitializeComponent();
        }
    }
}
