/*
 * Code-behind for a request progress view; InitializeComponent loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Acoustics.IO.G6Transceiver.Views
{
    public partial class G6RequestProgressView : UserControl
    {
        public G6RequestProgressView()
        {
            InitializeComponent();
        }
    }
}
