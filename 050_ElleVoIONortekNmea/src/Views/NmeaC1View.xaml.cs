/*
 * WPF user control code-behind; its constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NortekNmea.Views
{
    public partial class NmeaC1View : UserControl
    {
        public NmeaC1View()
        {
            InitializeComponent();
        }
    }
}
