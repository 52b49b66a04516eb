/*
 * Code-behind that only loads the control's XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts
{
    public partial class DisplacementView : UserControl
    {
        public DisplacementView()
        {
            InitializeComponent();
        }
    }
}
