/*
 * Code-behind of a WPF user control whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.NortekNmea.Views
{
    public partial class NortekNmeaDecodeStrategyView : UserControl
    {
        public NortekNmeaDecodeStrategyView()
        {
            InitializeComponent();
        }
    }
}
