/*
 * Code-behind of FixPositionsConfigView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class FixPositionsConfigView : UserControl
    {
        public FixPositionsConfigView()
        {
            InitializeComponent();
        }
    }
}
