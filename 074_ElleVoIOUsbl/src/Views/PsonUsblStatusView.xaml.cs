/*
 * Code-behind of a WPF user control; its constructor loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class PsonUsblStatusView : UserControl
    {
        public PsonUsblStatusView()
        {
            InitializeComponent();
        }
    }
}
