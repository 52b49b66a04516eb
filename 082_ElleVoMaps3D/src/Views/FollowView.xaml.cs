/*
 * Code-behind whose constructor just builds the control from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Maps3D.Views
{
    public partial class FollowView : UserControl
    {
        public FollowView()
        {
            InitializeComponent();
        }
    }
}
