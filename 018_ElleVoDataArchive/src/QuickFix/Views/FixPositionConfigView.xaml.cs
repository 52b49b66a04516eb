/*
 * Code-behind of FixPositionConfigView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class FixPositionConfigView : UserControl
    {
        public FixPositionConfigView()
        {
            InitializeComponent();
        }
    }
}
