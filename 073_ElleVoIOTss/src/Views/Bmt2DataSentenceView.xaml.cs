/*
 * Code-behind for the BMT2 sentence view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Tss.Views
{
    public partial class Bmt2DataSentenceView : UserControl
    {
        public Bmt2DataSentenceView()
        {
            InitializeComponent();
        }
    }
}
