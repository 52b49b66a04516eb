/*
 * A WPF user control whose constructor only loads its XAML-declared content.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Controls.DataSourceSelector {
    public partial class SimpleDataSourceSelector : UserControl {
        public SimpleDataSourceSelector() {
            InitializeComponent();
        }
    }
}
