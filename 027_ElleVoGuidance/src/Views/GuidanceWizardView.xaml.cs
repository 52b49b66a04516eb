/*
 * Code-behind that only loads the control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Guidance.Views
{
    public partial class GuidanceWizardView : UserControl
    {
        public GuidanceWizardView()
        {
            InitializeComponent();
        }
    }
}
