/*
 * Code-behind for the Tss440 sentence view; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Tss.Views
{
    public partial class Tss440DataSentenceView : UserControl
    {
        public Tss440DataSentenceView()
        {
            InitializeComponent();
        }
    }
}
