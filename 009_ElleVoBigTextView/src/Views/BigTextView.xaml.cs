/*
 * Code-behind that builds the big text view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class BigTextView : UserControl
    {
        public BigTextView()
        {
            InitializeComponent();
        }
    }
}
