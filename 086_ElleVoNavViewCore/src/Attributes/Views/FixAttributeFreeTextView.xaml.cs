/*
 * Code-behind of a user control that does nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Attributes.Views
{
    public partial class FixAttributeFreeTextView : UserControl
    {
        public FixAttributeFreeTextView()
        {
            InitializeComponent();
        }
    }
}
