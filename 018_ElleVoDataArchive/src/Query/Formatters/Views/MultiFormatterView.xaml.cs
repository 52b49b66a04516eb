/*
 * Code-behind for the multi formatter view; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Formatters.Views
{
    public partial class MultiFormatterView : UserControl
    {
        public MultiFormatterView()
        {
            InitializeComponent();
        }
    }
}
