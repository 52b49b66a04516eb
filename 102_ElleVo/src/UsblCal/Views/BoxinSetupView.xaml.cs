/*
 * Code-behind whose constructor only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.UsblCal.Views
{
    public partial class BoxinSetupView : UserControl
    {
        public BoxinSetupView()
        {
            InitializeComponent();
        }
    }
}
