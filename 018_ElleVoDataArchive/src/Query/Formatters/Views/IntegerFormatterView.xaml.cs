/*
 * Code-behind for the integer formatter view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Formatters.Views
{
    public partial class IntegerFormatterView : UserControl
    {
        public IntegerFormatterView()
        {
            InitializeComponent();
        }
    }
}
