/*
 * Code-behind for a wizard page whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.AdcpProfiler.Views
{
    public partial class ContinuousProfileAttributesWizardView : UserControl
    {
        public ContinuousProfileAttributesWizardView()
        {
            InitializeComponent();
        }
    }
}
