/*
 * Code-behind of ManageQuickFixesView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class ManageQuickFixesView : UserControl
    {
        public ManageQuickFixesView()
        {
            InitializeComponent();
        }
    }
}
