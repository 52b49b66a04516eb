/*
 * User control code-behind; all its content comes from XAML, loaded in the constructor.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.DataLinks.Views
{
    public partial class ConfigureReliableDataLinkView : UserControl
    {
        public ConfigureReliableDataLinkView()
        {
            InitializeComponent();
        }
    }
}
