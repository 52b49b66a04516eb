/*
 * Code-behind that only loads the control's XAML markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.VideoCommon
{
    public partial class FrameSourceView : UserControl
    {
        public FrameSourceView()
        {
            InitializeComponent();
        }
    }
}
