/*
 * Code-behind of QuickFixPageView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class QuickFixPageView : UserControl
    {
        public QuickFixPageView()
        {
            InitializeComponent();
        }
    }
}
