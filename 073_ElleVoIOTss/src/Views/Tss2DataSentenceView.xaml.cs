/*
 * Code-behind for the TSS2 sentence view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Tss.Views
{
    public partial class Tss2DataSentenceView : UserControl
    {
        public Tss2DataSentenceView()
        {
            InitializeComponent();
        }
    }
}
