/*
 * Code-behind of ModifyCustomArgsView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Views
{
    public partial class ModifyCustomArgsView : UserControl
    {
        public ModifyCustomArgsView()
        {
            InitializeComponent();
        }
    }
}
