/*
 * Code-behind of a WPF user control; construction only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NortekNmea.Views
{
    public partial class NmeaCVView : UserControl
    {
        public NmeaCVView()
        {
            InitializeComponent();
        }
    }
}
