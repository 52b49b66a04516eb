/*
 * Code-behind for the event formatter view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Formatters.Views
{
    public partial class EventFormatterView : UserControl
    {
        public EventFormatterView()
        {
            InitializeComponent();
        }
    }
}
