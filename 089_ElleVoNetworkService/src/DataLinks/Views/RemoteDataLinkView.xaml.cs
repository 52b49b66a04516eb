/*
 * Code-behind of a WPF user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.DataLinks.Views
{
    public partial class RemoteDataLinkView : UserControl
    {
        public RemoteDataLinkView()
        {
            InitializeComponent();
        }
    }
}
