/*
 * WPF code-behind whose only work is loading the control's XAML layout at construction.
 */
using System.Windows.Controls;

namespace ElleVo.IO.TeledyneProViewer.Views
{
    /// <summary>
    /// Plain view of ConfigureProViewer4ViewModel.
    /// </summary>
    public partial class ConfigureProViewer4View : UserControl
    {
        public ConfigureProViewer4View()
        {
            // Builds the elements declared in the XAML; without this call the control shows
            // nothing.
            InitializeComponent();
        }
    }
}
