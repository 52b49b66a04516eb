/*
 * Code-behind of a WPF user control whose constructor only loads the content declared in its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavView.Modules.Shell.Views
{
    public partial class ClearComView : UserControl
    {
        public ClearComView()
        {
            InitializeComponent();
        }
    }
}
