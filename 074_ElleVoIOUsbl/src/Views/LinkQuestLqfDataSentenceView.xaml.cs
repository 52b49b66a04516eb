/*
 * Code-behind for the LinkQuest LQF sentence view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class LinkQuestLqfDataSentenceView : UserControl
    {
        public LinkQuestLqfDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
