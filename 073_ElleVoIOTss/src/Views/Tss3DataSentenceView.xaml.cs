/*
 * Code-behind for the TSS3 sentence view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Tss.Views
{
    public partial class Tss3DataSentenceView : UserControl
    {
        public Tss3DataSentenceView()
        {
            InitializeComponent();
        }
    }
}
