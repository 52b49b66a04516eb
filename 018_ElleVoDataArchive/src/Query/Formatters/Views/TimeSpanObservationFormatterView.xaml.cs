/*
 * Code-behind for the time span observation formatter view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Formatters.Views
{
    public partial class TimeSpanObservationFormatterView : UserControl
    {
        public TimeSpanObservationFormatterView()
        {
            InitializeComponent();
        }
    }
}
