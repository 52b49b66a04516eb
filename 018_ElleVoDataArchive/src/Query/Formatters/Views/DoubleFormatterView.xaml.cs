/*
 * Code-behind for the double formatter view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Formatters.Views
{
    public partial class DoubleFormatterView : UserControl
    {
        public DoubleFormatterView()
        {
            InitializeComponent();
        }
    }
}
