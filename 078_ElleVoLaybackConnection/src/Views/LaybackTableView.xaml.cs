/*
 * WPF code-behind that only builds the control from its XAML markup when created.
 */
using System.Windows.Controls;

namespace ElleVo.LaybackConnection.Views
{
    public partial class LaybackTableView : UserControl
    {
        public LaybackTableView()
        {
            InitializeComponent();
        }
    }
}
