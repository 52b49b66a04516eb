/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Attributes.Views
{
    public partial class FixAttributePossibleValuesView : UserControl
    {
        public FixAttributePossibleValuesView()
        {
            InitializeComponent();
        }
    }
}
