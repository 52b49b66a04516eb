/*
 * Code-behind of QuickFixQuerySetupView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class QuickFixQuerySetupView : UserControl
    {
        public QuickFixQuerySetupView()
        {
            InitializeComponent();
        }
    }
}
