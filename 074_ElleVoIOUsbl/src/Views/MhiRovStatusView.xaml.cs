/*
 * Code-behind for the MhiRov status view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class MhiRovStatusView : UserControl
    {
        public MhiRovStatusView()
        {
            InitializeComponent();
        }
    }
}
