/*
 * Code-behind that builds the text display view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class TextDisplayView : UserControl
    {
        public TextDisplayView()
        {
            InitializeComponent();
        }
    }
}
