/*
 * Code-behind of a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class PsimSsbDataSentencePolarView : UserControl
    {
        public PsimSsbDataSentencePolarView()
        {
            InitializeComponent();
        }
    }
}
