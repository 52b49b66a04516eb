using System.Windows.Controls;

namespace ElleVo.Logbook.Views
{
    /// <summary>
    /// The logbook pane: the spreadsheet that LogbookViewModel loads the file into, under the
    /// file commands.
    /// </summary>
    public partial class LogbookView : UserControl
    {
        public LogbookView()
        {
            InitializeComponent();
        }
    }
}
