/*
 * Code-behind of QuickFixQuerySetupsView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    public partial class QuickFixQuerySetupsView : UserControl
    {
        public QuickFixQuerySetupsView()
        {
            InitializeComponent();
        }
    }
}
