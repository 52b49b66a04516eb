/*
 * Code-behind for the Nautronix sentence view; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class NautronixSentenceView : UserControl
    {
        public NautronixSentenceView()
        {
            InitializeComponent();
        }
    }
}
