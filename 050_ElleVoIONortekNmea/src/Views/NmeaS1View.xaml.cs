/*
 * Code-behind of a WPF user control; construction only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NortekNmea.Views
{
    public partial class NmeaS1View : UserControl
    {
        public NmeaS1View()
        {
            InitializeComponent();
        }
    }
}
