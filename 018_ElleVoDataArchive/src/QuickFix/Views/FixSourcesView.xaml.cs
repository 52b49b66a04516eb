/*
 * Code-behind of FixSourcesView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class FixSourcesView : UserControl
    {
        public FixSourcesView()
        {
            InitializeComponent();
        }
    }
}
