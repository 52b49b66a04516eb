/*
 * Code-behind that only loads this control's XAML layout when it is constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Guidance.Views
{
    public partial class ConfigureGuidanceTrackingView : UserControl
    {
        public ConfigureGuidanceTrackingView()
        {
            InitializeComponent();
        }
    }
}
