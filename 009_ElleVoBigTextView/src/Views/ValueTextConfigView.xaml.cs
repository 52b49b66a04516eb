/*
 * Code-behind that builds the value text configuration view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class ValueTextConfigView : UserControl
    {
        public ValueTextConfigView()
        {
            InitializeComponent();
        }
    }
}
