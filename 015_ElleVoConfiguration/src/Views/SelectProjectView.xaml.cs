/*
 * Loads this user control's XAML layout through InitializeComponent; no other logic.
 */
using System.Windows.Controls;

namespace ElleVo.Configuration.Views
{
    public partial class SelectProjectView : UserControl
    {
        public SelectProjectView()
        {
            InitializeComponent();
        }
    }
}
