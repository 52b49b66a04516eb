/*
 * Code-behind for the beacon access view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class AccessBeaconsView : UserControl
    {
        public AccessBeaconsView()
        {
            InitializeComponent();
        }
    }
}
