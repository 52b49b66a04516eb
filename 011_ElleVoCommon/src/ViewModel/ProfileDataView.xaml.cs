/*
 * Code-behind that only loads the control's XAML markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Common.ViewModel
{
    public partial class ProfileDataView : UserControl
    {
        public ProfileDataView()
        {
            InitializeComponent();
        }
    }
}
