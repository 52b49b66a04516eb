/*
 * Code-behind for the angle formatter view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Formatters.Views
{
    public partial class AngleFormatterView : UserControl
    {
        public AngleFormatterView()
        {
            InitializeComponent();
        }
    }
}
