/*
 * Code-behind for the HPR400 sentence view; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class Hpr400DataSentenceView : UserControl
    {
        public Hpr400DataSentenceView()
        {
            InitializeComponent();
        }
    }
}
