/*
 * Code-behind for this control: the constructor only loads its XAML markup via
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Routes.Importers.Views
{
    public partial class ImportFromFileView : UserControl
    {
        public ImportFromFileView()
        {
            InitializeComponent();
        }
    }
}
