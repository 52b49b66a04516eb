/*
 * Code-behind for the boolean formatter view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Formatters.Views
{
    public partial class BooleanFormatterView : UserControl
    {
        public BooleanFormatterView()
        {
            InitializeComponent();
        }
    }
}
