/*
 * Code-behind of a WPF user control with no logic of its own.
 */
using System.Windows.Controls;

namespace ElleVo.Ais.Views
{
    /// <summary>
    /// Interaction logic for AisMasterConfigurationView.xaml
    /// </summary>
    public partial class AisMasterConfigurationView : UserControl
    {
        public AisMasterConfigurationView()
        {
            // Builds the control's elements from its XAML markup.
            InitializeComponent();
        }
    }
}
