/*
 * WPF user control code-behind; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NortekNmea.Views
{
    public partial class NmeaVLView : UserControl
    {
        public NmeaVLView()
        {
            InitializeComponent();
        }
    }
}
