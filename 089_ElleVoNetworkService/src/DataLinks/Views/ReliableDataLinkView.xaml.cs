/*
 * WPF user control; the constructor just loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.DataLinks.Views
{
    public partial class ReliableDataLinkView : UserControl
    {
        public ReliableDataLinkView()
        {
            InitializeComponent();
        }
    }
}
