/*
 * Code-behind whose constructor only loads this control's XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Attributes.Views
{
    public partial class FixAttributeConfigView : UserControl
    {
        public FixAttributeConfigView()
        {
            InitializeComponent();
        }
    }
}
