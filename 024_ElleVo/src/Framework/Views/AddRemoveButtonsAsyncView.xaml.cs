/*
 * Code-behind of a WPF UserControl; the constructor only loads its compiled XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Framework.Views
{
    public partial class AddRemoveButtonsAsyncView : UserControl
    {
        public AddRemoveButtonsAsyncView()
        {
            InitializeComponent();
        }
    }
}
