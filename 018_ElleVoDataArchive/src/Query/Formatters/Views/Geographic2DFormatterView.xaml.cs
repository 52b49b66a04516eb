/*
 * Code-behind for the 2D geographic formatter view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Formatters.Views
{
    public partial class Geographic2DFormatterView : UserControl
    {
        public Geographic2DFormatterView()
        {
            InitializeComponent();
        }
    }
}
