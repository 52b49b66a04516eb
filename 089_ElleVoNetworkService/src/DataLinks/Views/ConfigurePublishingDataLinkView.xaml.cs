/*
 * WPF code-behind: the constructor loads this user control from its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.DataLinks.Views
{
    public partial class ConfigurePublishingDataLinkView : UserControl
    {
        public ConfigurePublishingDataLinkView()
        {
            InitializeComponent();
        }
    }
}
