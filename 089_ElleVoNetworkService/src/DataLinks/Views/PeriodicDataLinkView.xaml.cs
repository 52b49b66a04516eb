/*
 * Code-behind only; the constructor builds the control from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NetworkService.DataLinks.Views
{
    public partial class PeriodicDataLinkView : UserControl
    {
        public PeriodicDataLinkView()
        {
            InitializeComponent();
        }
    }
}
