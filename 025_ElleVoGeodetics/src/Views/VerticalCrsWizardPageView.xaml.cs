/*
 * Code-behind for a WPF user control whose constructor just runs the XAML initialization.
 */
using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class VerticalCrsWizardPageView : UserControl
    {
        public VerticalCrsWizardPageView()
        {
            InitializeComponent();
        }
    }
}
