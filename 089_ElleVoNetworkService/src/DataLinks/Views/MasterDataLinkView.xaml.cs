/*
 * WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.DataLinks.Views
{
    public partial class MasterDataLinkView : UserControl
    {
        public MasterDataLinkView()
        {
            InitializeComponent();
        }
    }
}
