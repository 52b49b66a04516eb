/*
 * Code-behind of a WPF UserControl whose constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Framework.Views
{
    public partial class ProgressDialogView : UserControl
    {
        public ProgressDialogView()
        {
            InitializeComponent();
        }
    }
}
