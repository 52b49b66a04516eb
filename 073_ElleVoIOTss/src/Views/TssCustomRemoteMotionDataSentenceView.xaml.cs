/*
 * Code-behind for the TSS custom remote motion sentence view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Tss.Views
{
    public partial class TssCustomRemoteMotionDataSentenceView : UserControl
    {
        public TssCustomRemoteMotionDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
