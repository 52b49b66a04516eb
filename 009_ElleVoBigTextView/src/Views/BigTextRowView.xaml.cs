/*
 * Code-behind that builds the big text row view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class BigTextRowView : UserControl
    {
        public BigTextRowView()
        {
            InitializeComponent();
        }
    }
}
