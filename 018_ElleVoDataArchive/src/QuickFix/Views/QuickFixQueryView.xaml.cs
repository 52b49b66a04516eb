/*
 * Code-behind of QuickFixQueryView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class QuickFixQueryView : UserControl
    {
        public QuickFixQueryView()
        {
            InitializeComponent();
        }
    }
}
