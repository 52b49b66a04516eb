/*
 * WPF user control code-behind; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NortekNmea.Views
{
    public partial class NmeaI1View : UserControl
    {
        public NmeaI1View()
        {
            InitializeComponent();
        }
    }
}
