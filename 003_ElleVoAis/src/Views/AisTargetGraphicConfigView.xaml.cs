/*
 * WPF user control code-behind; all of its content comes from the XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Ais.Views
{
    /// <summary>
    /// Interaction logic for AisTargetGraphicConfigView.xaml
    /// </summary>
    public partial class AisTargetGraphicConfigView : UserControl
    {
        public AisTargetGraphicConfigView()
        {
            // Loads the markup, so named elements are set only after this call.
            InitializeComponent();
        }
    }
}
