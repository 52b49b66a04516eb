/*
 * Code-behind that only loads ValueOverlayView's markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class ValueOverlayView : UserControl
    {
        public ValueOverlayView()
        {
            InitializeComponent();
        }
    }
}
