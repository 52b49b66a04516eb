/*
 * Code-behind for the TSS1 sentence view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Tss.Views
{
    public partial class Tss1DataSentenceView : UserControl
    {
        public Tss1DataSentenceView()
        {
            InitializeComponent();
        }
    }
}
