/*
 * Code-behind for the TSS Custom sentence view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Tss.Views
{
    public partial class TssCustomDataSentenceView : UserControl
    {
        public TssCustomDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
