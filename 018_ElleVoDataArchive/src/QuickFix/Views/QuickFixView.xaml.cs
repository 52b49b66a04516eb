/*
 * Code-behind of QuickFixView; it only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class QuickFixView : UserControl
    {
        public QuickFixView()
        {
            InitializeComponent();
        }
    }
}
