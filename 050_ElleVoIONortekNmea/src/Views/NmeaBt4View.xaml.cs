/*
 * WPF user control code-behind; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NortekNmea.Views
{
    public partial class NmeaBt4View : UserControl
    {
        public NmeaBt4View()
        {
            InitializeComponent();
        }
    }
}
