/*
 * Code-behind for a WPF user control; the constructor does nothing but load the XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.DataLinks.Views
{
    public partial class ConfigureReliablePeriodicDataLinkView : UserControl
    {
        public ConfigureReliablePeriodicDataLinkView()
        {
            InitializeComponent();
        }
    }
}
