/*
 * Code-behind of a WPF UserControl whose constructor only loads the compiled XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Framework.Views
{
    public partial class AddRemoveButtonsParametersAsyncView : UserControl
    {
        public AddRemoveButtonsParametersAsyncView()
        {
            InitializeComponent();
        }
    }
}
