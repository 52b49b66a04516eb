/*
 * Code-behind that only loads this control's XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.ViewModel
{
    public partial class ExplorerItemView : UserControl
    {
        public ExplorerItemView()
        {
            InitializeComponent();
        }
    }
}
