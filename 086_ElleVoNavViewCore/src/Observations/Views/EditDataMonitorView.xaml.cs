/*
 * Code-behind for the data monitor editor; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class EditDataMonitorView : UserControl
    {
        public EditDataMonitorView()
        {
            InitializeComponent();
        }
    }
}
