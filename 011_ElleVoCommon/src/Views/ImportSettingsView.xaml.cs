/*
 * Code-behind that only loads the control's XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Views
{
    public partial class ImportSettingsView : UserControl
    {
        public ImportSettingsView()
        {
            InitializeComponent();
        }
    }
}
