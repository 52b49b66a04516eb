/*
 * WPF user control code-behind; the constructor just loads the control's XAML-defined layout.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.DataLinks.Views
{
    public partial class ConfigureMasterDataLinkView : UserControl
    {
        public ConfigureMasterDataLinkView()
        {
            InitializeComponent();
        }
    }
}
