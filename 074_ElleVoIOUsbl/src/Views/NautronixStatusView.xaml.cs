/*
 * Code-behind for the Nautronix status view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class NautronixStatusView : UserControl
    {
        public NautronixStatusView()
        {
            InitializeComponent();
        }
    }
}
