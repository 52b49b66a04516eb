/*
 * Code-behind of EditQuickFixView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class EditQuickFixView : UserControl
    {
        public EditQuickFixView()
        {
            InitializeComponent();
        }
    }
}
