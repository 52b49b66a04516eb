/*
 * Code-behind for the LinkQuest TP2 sentence view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class LinkQuestTp2DataSentenceView : UserControl
    {
        public LinkQuestTp2DataSentenceView()
        {
            InitializeComponent();
        }
    }
}
