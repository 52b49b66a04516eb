/*
 * Code-behind that builds the text style configuration view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class TextStyleConfigView : UserControl
    {
        public TextStyleConfigView()
        {
            InitializeComponent();
        }
    }
}
