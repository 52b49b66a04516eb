/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace ElleVo.AppCore.Modules.Shell.Views
{
    public partial class WizardView : UserControl
    {
        public WizardView()
        {
            InitializeComponent();
        }
    }
}
