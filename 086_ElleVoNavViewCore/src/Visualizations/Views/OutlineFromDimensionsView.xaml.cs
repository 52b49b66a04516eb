/*
 * User control code-behind; the constructor does nothing beyond loading the control's XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Visualizations.Views
{
    public partial class OutlineFromDimensionsView : UserControl
    {
        public OutlineFromDimensionsView()
        {
            InitializeComponent();
        }
    }
}
