/*
 * Code-behind for the BMT1 sentence view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Tss.Views
{
    public partial class Bmt1DataSentenceView : UserControl
    {
        public Bmt1DataSentenceView()
        {
            InitializeComponent();
        }
    }
}
