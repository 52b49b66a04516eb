/*
 * Code-behind of a WPF UserControl whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Modules.Explorer.Views
{
    public partial class ExplorerView : UserControl
    {
        public ExplorerView()
        {
            InitializeComponent();
        }
    }
}
