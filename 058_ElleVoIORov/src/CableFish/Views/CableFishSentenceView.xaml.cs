/*
 * Code-behind of CableFishSentenceView; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Rov.CableFish.Views
{
    public partial class CableFishSentenceView : UserControl
    {
        public CableFishSentenceView()
        {
            InitializeComponent();
        }
    }
}
