/*
 * User control code-behind; InitializeComponent loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.DataLinks.Views
{
    public partial class PublishingDataLinkView : UserControl
    {
        public PublishingDataLinkView()
        {
            InitializeComponent();
        }
    }
}
