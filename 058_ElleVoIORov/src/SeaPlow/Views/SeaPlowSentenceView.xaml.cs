/*
 * Code-behind of SeaPlowSentenceView; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Rov.SeaPlow.Views
{
    public partial class SeaPlowSentenceView : UserControl
    {
        public SeaPlowSentenceView()
        {
            InitializeComponent();
        }
    }
}
