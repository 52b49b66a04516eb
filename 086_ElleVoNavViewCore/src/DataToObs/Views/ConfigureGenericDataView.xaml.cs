/*
 * Code-behind for a WPF user control that builds its visual tree from the matching XAML markup and
 * adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.NavViewCore.DataToObs.Views
{
    /// <summary>
    /// Interaction logic for ConfigureGenericDataView.xaml
    /// </summary>
    public partial class ConfigureGenericDataView : UserControl
    {
        public ConfigureGenericDataView()
        {
            // Loads the XAML-defined layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
