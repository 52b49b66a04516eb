/*
 * Code-behind that only loads the control's XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Views
{
    public partial class FormattableItemView : UserControl
    {
        public FormattableItemView()
        {
            InitializeComponent();
        }
    }
}
