/*
 * Code-behind that builds the text configuration view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class TextConfigView : UserControl
    {
        public TextConfigView()
        {
            InitializeComponent();
        }
    }
}
