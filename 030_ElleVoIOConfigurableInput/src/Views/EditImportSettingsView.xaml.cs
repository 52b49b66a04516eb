/*
 * Code-behind of a WPF user control; the constructor only loads the XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableInput.Views
{
    public partial class EditImportSettingsView : UserControl
    {
        public EditImportSettingsView()
        {
            InitializeComponent();
        }
    }
}
