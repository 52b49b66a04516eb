/*
 * Code-behind for the elevation formatter view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Formatters.Views
{
    public partial class ElevationFormatterView : UserControl
    {
        public ElevationFormatterView()
        {
            InitializeComponent();
        }
    }
}
