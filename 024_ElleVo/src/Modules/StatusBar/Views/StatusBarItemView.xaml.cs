/*
 * Code-behind of a WPF UserControl; the constructor only loads its compiled XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Modules.StatusBar.Views
{
    public partial class StatusBarItemView : UserControl
    {
        public StatusBarItemView()
        {
            InitializeComponent();
        }
    }
}
