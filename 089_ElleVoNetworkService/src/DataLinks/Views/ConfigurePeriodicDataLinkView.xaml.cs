/*
 * Code-behind for a user control whose constructor only calls InitializeComponent on its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.DataLinks.Views
{
    public partial class ConfigurePeriodicDataLinkView : UserControl
    {
        public ConfigurePeriodicDataLinkView()
        {
            InitializeComponent();
        }
    }
}
