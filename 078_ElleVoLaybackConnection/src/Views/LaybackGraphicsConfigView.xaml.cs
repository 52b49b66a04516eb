/*
 * WPF user control whose whole content is declared in XAML and loaded by the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.LaybackConnection.Views
{
    public partial class LaybackGraphicsConfigView : UserControl
    {
        public LaybackGraphicsConfigView()
        {
            InitializeComponent();
        }
    }
}
