/*
 * Code-behind for a WPF user control; its constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.DataLinks.Views
{
    public partial class ReliablePeriodicDataLinkView : UserControl
    {
        public ReliablePeriodicDataLinkView()
        {
            InitializeComponent();
        }
    }
}
