/*
 * Code-behind for the basic unit formatter view; it only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Formatters.Views
{
    public partial class BasicUnitFormatterView : UserControl
    {
        public BasicUnitFormatterView()
        {
            InitializeComponent();
        }
    }
}
